namespace EvroNo.Data.EF.SqlServerCe
{
    /// <summary>
    /// The data store on the embedded SQL Server Compact database: the "SqlServerCe" connection
    /// string entry.
    /// </summary>
    public class DataStore : EvroNo.Data.EF.DataStore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataStore"/> class.
        /// </summary>
        public DataStore()
            : base("SqlServerCe")
        {
        }
    }
}
