// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5): licence limits
// (Limit, ActivationLimit) and the collection SecureLicense.Limits.
using System;
using System.Collections.Generic;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// A limit of a licence.
    /// </summary>
    public abstract class Limit
    {
    }

    /// <summary>
    /// The limit that requires a licence to be activated.
    /// </summary>
    public sealed class ActivationLimit : Limit
    {
        internal ActivationLimit()
        {
        }

        /// <summary>
        /// Whether the licence has been activated.
        /// </summary>
        public bool HasActivated { get; internal set; }
    }

    /// <summary>
    /// The limits of a licence.
    /// </summary>
    public sealed class LimitCollection
    {
        private readonly List<Limit> _limits = new List<Limit>();

        internal LimitCollection()
        {
        }

        /// <summary>
        /// The first limit of the given type, or null when the licence has none.
        /// </summary>
        public Limit this[Type type]
        {
            get { return _limits.Find(type.IsInstanceOfType); }
        }
    }
}
