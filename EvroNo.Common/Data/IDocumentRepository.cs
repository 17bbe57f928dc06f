using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the documents repository.
    /// </summary>
    public interface IDocumentRepository : IRepository<Document>
    {
    }
}
