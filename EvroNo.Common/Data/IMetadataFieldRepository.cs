using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the metadata fields repository.
    /// </summary>
    public interface IMetadataFieldRepository : IRepository<MetadataField>
    {
    }
}
