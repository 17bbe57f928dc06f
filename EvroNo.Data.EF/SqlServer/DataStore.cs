namespace EvroNo.Data.EF.SqlServer
{
    /// <summary>
    /// The data store on a SQL Server instance: the "SqlServer" connection string entry.
    /// </summary>
    public class DataStore : EvroNo.Data.EF.DataStore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataStore"/> class.
        /// </summary>
        public DataStore()
            : base("SqlServer")
        {
        }
    }
}
