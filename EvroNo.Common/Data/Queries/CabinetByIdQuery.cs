using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the cabinet with an id.
    /// </summary>
    public class CabinetByIdQuery : QueryBase<Cabinet>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CabinetByIdQuery"/> class.
        /// </summary>
        public CabinetByIdQuery(Guid cabinetId)
            : base(c => c.CabinetId == cabinetId)
        {
        }
    }
}
