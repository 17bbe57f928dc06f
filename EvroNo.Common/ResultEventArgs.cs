using System;

namespace EvroNo.Common
{
    /// <summary>
    /// Carries the outcome of a closing window.
    /// </summary>
    public class ResultEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the outcome.
        /// </summary>
        /// <value>If <c>true</c>, the window was accepted.</value>
        public bool Result { get; set; }
    }
}
