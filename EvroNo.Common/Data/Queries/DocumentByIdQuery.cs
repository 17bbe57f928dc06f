using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the document with an id.
    /// </summary>
    public class DocumentByIdQuery : QueryBase<Document>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentByIdQuery"/> class.
        /// </summary>
        public DocumentByIdQuery(Guid documentId)
            : base(d => d.DocumentId == documentId)
        {
        }
    }
}
