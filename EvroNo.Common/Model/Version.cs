namespace EvroNo.Common.Model
{
    /// <summary>
    /// The product, its version and the licence it runs under.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the edition.
        /// </summary>
        public string Edition { get; set; }

        /// <summary>
        /// Gets or sets the version number.
        /// </summary>
        public string VersionNumber { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the licensed organization.
        /// </summary>
        public string LicensedOrganization { get; set; }

        /// <summary>
        /// Gets or sets the licensed user.
        /// </summary>
        public string LicensedUser { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of concurrent sessions.
        /// </summary>
        public int MaximumConcurrentSessions { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of documents.
        /// </summary>
        public int MaximumDocuments { get; set; }

        /// <summary>
        /// Gets or sets the names of the features licensed.
        /// </summary>
        public string[] Features { get; set; }
    }
}
