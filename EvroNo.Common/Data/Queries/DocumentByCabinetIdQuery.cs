using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the documents in a cabinet.
    /// </summary>
    public class DocumentByCabinetIdQuery : QueryBase<Document>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentByCabinetIdQuery"/> class.
        /// </summary>
        public DocumentByCabinetIdQuery(Guid cabinetId)
            : base(d => d.CabinetId == cabinetId)
        {
        }
    }
}
