using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the metadata field with an id.
    /// </summary>
    public class MetadataFieldByIdQuery : QueryBase<MetadataField>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataFieldByIdQuery"/> class.
        /// </summary>
        public MetadataFieldByIdQuery(Guid metadataFieldId)
            : base(mf => mf.MetadataFieldId == metadataFieldId)
        {
        }
    }
}
