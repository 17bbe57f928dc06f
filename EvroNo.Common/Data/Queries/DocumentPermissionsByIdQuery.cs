using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the permissions of the document with an id.
    /// </summary>
    public class DocumentPermissionsByIdQuery : QueryBase<DocumentPermission>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentPermissionsByIdQuery"/> class.
        /// </summary>
        public DocumentPermissionsByIdQuery(Guid documentId)
            : base(dp => dp.DocumentId == documentId)
        {
        }
    }
}
