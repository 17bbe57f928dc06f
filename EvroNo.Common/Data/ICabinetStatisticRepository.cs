using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the cabinet statistics repository.
    /// </summary>
    public interface ICabinetStatisticRepository : IRepository<CabinetStatistic>
    {
    }
}
