// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5): NoLicenseException.
using System;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Thrown when no valid licence could be obtained.
    /// </summary>
    public class NoLicenseException : Exception
    {
        /// <summary>
        /// Creates the exception with the given message.
        /// </summary>
        public NoLicenseException(string message)
            : base(message)
        {
        }
    }
}
