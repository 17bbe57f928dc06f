using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the metadata field choices repository.
    /// </summary>
    public interface IMetadataFieldChoiceRepository : IRepository<MetadataFieldChoice>
    {
    }
}
