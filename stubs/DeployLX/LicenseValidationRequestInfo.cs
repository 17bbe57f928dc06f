// Stand-in for the DeployLX licensing library (DeployLX.Licensing.v5): LicenseValidationRequestInfo.
namespace DeployLX.Licensing.v5
{
    /// <summary>
    /// Options for a licence request.
    /// </summary>
    public class LicenseValidationRequestInfo
    {
        /// <summary>
        /// Whether a cached licence may not be used.
        /// </summary>
        public bool DisableCache { get; set; }

        /// <summary>
        /// Whether no forms may be shown.
        /// </summary>
        public bool DontShowForms { get; set; }
    }
}
