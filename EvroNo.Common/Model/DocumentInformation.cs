using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// A document together with its tag values and permissions.
    /// </summary>
    public class DocumentInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentInformation"/> class.
        /// </summary>
        public DocumentInformation()
        {
            Metadata = new List<DocumentMetadata>();
            Permissions = new List<DocumentPermission>();
        }

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        public Document Document { get; set; }

        /// <summary>
        /// Gets or sets the tag values of the document.
        /// </summary>
        public List<DocumentMetadata> Metadata { get; set; }

        /// <summary>
        /// Gets or sets the permissions granted on the document.
        /// </summary>
        public List<DocumentPermission> Permissions { get; set; }
    }
}
