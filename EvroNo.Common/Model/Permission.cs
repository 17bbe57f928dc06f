namespace EvroNo.Common.Model
{
    /// <summary>
    /// Read, write and delete rights.
    /// </summary>
    public class Permission
    {
        /// <summary>
        /// Gets or sets a flag indicating if reading is allowed.
        /// </summary>
        public bool Read { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if modifying is allowed.
        /// </summary>
        public bool Write { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if deleting is allowed.
        /// </summary>
        public bool Delete { get; set; }
    }
}
