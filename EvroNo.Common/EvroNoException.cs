using System;

namespace EvroNo.Common
{
    /// <summary>
    /// An expected failure whose message is given back to the caller as it stands.
    /// </summary>
    public class EvroNoException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvroNoException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public EvroNoException(string message)
            : base(message)
        {
        }
    }
}
