using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the document metadata repository.
    /// </summary>
    public interface IDocumentMetadataRepository : IRepository<DocumentMetadata>
    {
    }
}
