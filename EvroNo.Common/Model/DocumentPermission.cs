using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object grants a user or a group read, write and delete rights on a document.
    /// </summary>
    public class DocumentPermission : BusinessObject
    {
        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        public Guid DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the user id; empty when the permission is granted to a group.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the group id; empty when the permission is granted to a user.
        /// </summary>
        public Guid GroupId { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the document can be read.
        /// </summary>
        public bool Read { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the document can be modified.
        /// </summary>
        public bool Write { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the document can be deleted.
        /// </summary>
        public bool Delete { get; set; }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        public virtual Document Document { get; set; }

        #endregion
    }
}
