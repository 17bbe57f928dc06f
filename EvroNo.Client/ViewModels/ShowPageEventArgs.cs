using System;

namespace EvroNo.Client.ViewModels
{
    /// <summary>
    /// This class is used to communicate to the Main View Model to show a new page
    /// </summary>
    public class ShowPageEventArgs : EventArgs
    {
        public ShowPageEventArgs(PageViewModel page)
        {
            Page = page;
        }

        /// <summary>
        /// The page the main view model should show.
        /// </summary>
        public PageViewModel Page { get; set; }
    }
}
