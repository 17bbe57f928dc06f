using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the users repository.
    /// </summary>
    public interface IUserRepository : IRepository<User>
    {
    }
}
