using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the documents a user owns.
    /// </summary>
    public class DocumentByOwnerIdQuery : QueryBase<Document>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentByOwnerIdQuery"/> class.
        /// </summary>
        public DocumentByOwnerIdQuery(Guid ownerId)
            : base(d => d.OwnerId == ownerId)
        {
        }
    }
}
