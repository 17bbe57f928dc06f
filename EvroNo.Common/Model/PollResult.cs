namespace EvroNo.Common.Model
{
    /// <summary>
    /// The answer to a client's poll: which data sets changed since the last one.
    /// </summary>
    public class PollResult
    {
        /// <summary>
        /// Gets or sets the data sets that changed.
        /// </summary>
        public DataSets DataSetChanges { get; set; }
    }
}
