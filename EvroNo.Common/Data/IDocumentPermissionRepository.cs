using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the document permissions repository.
    /// </summary>
    public interface IDocumentPermissionRepository : IRepository<DocumentPermission>
    {
    }
}
