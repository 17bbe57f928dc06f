using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the groups repository.
    /// </summary>
    public interface IGroupRepository : IRepository<Group>
    {
    }
}
