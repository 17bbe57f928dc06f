using System.Data.SqlClient;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface supports the sequence repository.
    /// </summary>
    public interface ISequenceRepository : IRepository<Sequence>
    {
        /// <summary>
        /// Gets the next sequence number.
        /// </summary>
        /// <returns>The next value to be used.</returns>
        int GetNextSequenceNumber();
    }
}
