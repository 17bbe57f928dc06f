using System;
using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a document stored in a cabinet.
    /// </summary>
    public class Document : BusinessObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class.
        /// </summary>
        public Document()
        {
            DocumentId = Guid.NewGuid();
            Title = Constants.NewDocumentTitle;
            Metadata = new List<DocumentMetadata>();
            Permissions = new List<DocumentPermission>();
        }

        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        public Guid DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the id of the user who owns the document.
        /// </summary>
        public Guid OwnerId { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the size in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the size on disk in bytes.
        /// </summary>
        public long SizeOnDisk { get; set; }

        /// <summary>
        /// Gets or sets the name of the client machine that uploaded the document.
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// Gets or sets the file name the document had on the client.
        /// </summary>
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the date modified.
        /// </summary>
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Gets or sets the date accessed.
        /// </summary>
        public DateTime DateAccessed { get; set; }

        /// <summary>
        /// Gets or sets the date uploaded.
        /// </summary>
        public DateTime DateUploaded { get; set; }

        /// <summary>
        /// Gets or sets the id of the cabinet holding the document.
        /// </summary>
        public Guid CabinetId { get; set; }

        /// <summary>
        /// Gets or sets the path of the document within its cabinet.
        /// </summary>
        public string CabinetSubPath { get; set; }

        /// <summary>
        /// Gets or sets the file name of the document on the server.
        /// </summary>
        public string ServerFileName { get; set; }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the user who owns the document.
        /// </summary>
        public virtual User Owner { get; set; }

        /// <summary>
        /// Gets or sets the cabinet holding the document.
        /// </summary>
        public virtual Cabinet Cabinet { get; set; }

        /// <summary>
        /// Gets or sets the tag values of the document.
        /// </summary>
        public virtual List<DocumentMetadata> Metadata { get; set; }

        /// <summary>
        /// Gets or sets the permissions granted on the document.
        /// </summary>
        public virtual List<DocumentPermission> Permissions { get; set; }

        #endregion
    }
}
