using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object is a snapshot of a cabinet's usage.
    /// </summary>
    public class CabinetStatistic : BusinessObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CabinetStatistic"/> class.
        /// </summary>
        public CabinetStatistic()
        {
            CabinetStatisticId = Guid.NewGuid();
        }

        /// <summary>
        /// Gets or sets the cabinet statistic id.
        /// </summary>
        public Guid CabinetStatisticId { get; set; }

        /// <summary>
        /// Gets or sets the cabinet id.
        /// </summary>
        public Guid CabinetId { get; set; }

        /// <summary>
        /// Gets or sets the maximum size of the cabinet.
        /// </summary>
        public long MaximumSize { get; set; }

        /// <summary>
        /// Gets or sets the number of documents.
        /// </summary>
        public int DocumentCount { get; set; }

        /// <summary>
        /// Gets or sets the size of the documents.
        /// </summary>
        public long CurrentSize { get; set; }

        /// <summary>
        /// Gets or sets how full the cabinet is, in percent.
        /// </summary>
        public double PercentageFull { get; set; }

        /// <summary>
        /// Gets or sets when the figures were taken.
        /// </summary>
        public DateTime DateCalculated { get; set; }

        /// <summary>
        /// Gets or sets the free space left on the disk holding the cabinet.
        /// </summary>
        public long PhysicalSpaceRemaining { get; set; }
    }
}
