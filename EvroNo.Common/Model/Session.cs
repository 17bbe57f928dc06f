using System;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This object represents a session.
    /// </summary>
    public class Session : BusinessObject
    {
        /// <summary>
        /// Gets or sets the session id.
        /// </summary>
        /// <value>The session id.</value>
        public Guid SessionId { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>The user id.</value>
        public Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the session start.
        /// </summary>
        /// <value>The session start.</value>
        public DateTime SessionStart { get; set; }

        /// <summary>
        /// Gets or sets the last activity.
        /// </summary>
        /// <value>The last activity.</value>
        public DateTime LastActivity { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether the client is currently uploading information or not.
        /// </summary>
        /// <value>A flag indicating whether the client is currently uploading information or not.</value>
        public bool IsUploading { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether the client is currently downloading information or not.
        /// </summary>
        /// <value>A flag indicating whether the client is currently downloading information or not.</value>
        public bool IsDownloading { get; set; }

        /// <summary>
        /// Gets or sets the data set changes. This is the bitwise ORed value of the changes to the
        /// database that the client expects before it can download the most up-to-date database.
        /// </summary>
        /// <value>The data set changes.</value>
        public int? DataSetChanges { get; set; }

        /// <summary>
        /// Gets or sets the data set changes enum.
        /// </summary>
        /// <value>The data set changes enum.</value>
        public DataSets DataSetChangesEnum
        {
            // A null value becomes DataSets 0, meaning no set flagged. Several flags can be
            // combined, for example User | Cabinets = 9.
            get { return (DataSets) (DataSetChanges ?? 0); }
            // Any combination, including All (255), is stored as its int value.
            set { DataSetChanges = (int) value; }
        }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the user that is associated with this session.
        /// </summary>
        /// <value>The user that is associated with this session.</value>
        public virtual User User { get; set; }

        #endregion
    }
}
