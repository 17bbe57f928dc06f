// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5): SecureLicenseManager.
// No licence is ever installed here, so validation always refuses and no form, key, file or
// setting can obtain, activate or deactivate a licence.
using System;

namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Validates, activates and deactivates licences. The licence check always refuses.
    /// </summary>
    public static class SecureLicenseManager
    {
        /// <summary>
        /// Always throws <see cref="NoLicenseException"/>: no licence is installed.
        /// </summary>
        public static SecureLicense Validate(object instance, object type, LicenseValidationRequestInfo info)
        {
            var message = instance == null
                ? "No license is installed."
                : "No license is installed for " + instance.GetType().FullName + ".";
            throw new NoLicenseException(message);
        }

        /// <summary>
        /// Shows no form and returns null: no licence is obtained.
        /// </summary>
        public static SecureLicense ShowForm(Limit limit, object form, object instance, object type,
            LicenseValidationRequestInfo info, object owner)
        {
            return null;
        }

        /// <summary>
        /// Returns false: there is no activated licence to deactivate.
        /// </summary>
        public static bool Deactivate(SecureLicense license, object instance, object type,
            LicenseValidationRequestInfo info)
        {
            return false;
        }
    }
}
