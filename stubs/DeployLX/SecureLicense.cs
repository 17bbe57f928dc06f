// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5): SecureLicense.
// Never created here, since SecureLicenseManager.Validate always refuses.
using System;
using System.Collections.Generic;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// A validated licence: its serial number, named values and limits.
    /// </summary>
    public sealed class SecureLicense : IDisposable
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly LimitCollection _limits = new LimitCollection();

        internal SecureLicense()
        {
        }

        /// <summary>
        /// The licence's serial number.
        /// </summary>
        public string SerialNumber { get; internal set; }

        /// <summary>
        /// The licence's named values.
        /// </summary>
        public IDictionary<string, string> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// The licence's limits, found by their type.
        /// </summary>
        public LimitCollection Limits
        {
            get { return _limits; }
        }

        /// <summary>
        /// Shows no form and returns null: no licence is obtained.
        /// </summary>
        public SecureLicense ShowRegistrationForm(object instance, object type, LicenseValidationRequestInfo info)
        {
            return null;
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
