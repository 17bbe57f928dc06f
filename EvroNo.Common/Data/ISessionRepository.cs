using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the sessions repository.
    /// </summary>
    public interface ISessionRepository : IRepository<Session>
    {
    }
}
