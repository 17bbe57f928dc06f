using System;
using EvroNo.Common.Model;

namespace EvroNo.Common
{
    /// <summary>
    /// One update script of the database: the row stored when it ran, and the script and display
    /// state the maintenance utility shows.
    /// </summary>
    public class DatabaseUpdate : BusinessObject
    {
        private string _imageUrl;

        /// <summary>
        /// Gets or sets the database update id.
        /// </summary>
        public Guid DatabaseUpdateId { get; set; }

        /// <summary>
        /// Gets or sets when the update ran.
        /// </summary>
        public DateTime DateRun { get; set; }

        /// <summary>
        /// Gets or sets the update number.
        /// </summary>
        public int UpdateNumber { get; set; }

        /// <summary>
        /// Gets or sets the id of the user who ran the update.
        /// </summary>
        public Guid RunById { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the update succeeded.
        /// </summary>
        public bool WasSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the description of the outcome.
        /// </summary>
        public string OutcomeDescription { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the update.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the SQL the update executes.
        /// </summary>
        public string DatabaseCommand { get; set; }

        /// <summary>
        /// Gets or sets the image showing the state of the update.
        /// </summary>
        public string ImageUrl
        {
            get { return _imageUrl; }
            set { UpdateField(ref _imageUrl, value, "ImageUrl"); }
        }
    }
}
