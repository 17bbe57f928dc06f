using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the tasks repository.
    /// </summary>
    public interface ITaskRepository : IRepository<Task>
    {
    }
}
