using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the cabinets repository.
    /// </summary>
    public interface ICabinetRepository : IRepository<Cabinet>
    {
    }
}
