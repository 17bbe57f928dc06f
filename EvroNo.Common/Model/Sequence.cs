using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a sequence number
    /// </summary>
    public class Sequence : BusinessObject
    {
        /// <summary>
        /// Gets or sets the sequence id.
        /// </summary>
        /// <value>The sequence id.</value>
        public Guid SequenceId { get; set; }

        /// <summary>
        /// Gets or sets the sequence number.
        /// </summary>
        /// <value>The sequence number.</value>
        public int SequenceNumber { get; set; }
    }
}
