using System;
using System.Collections.ObjectModel;
using EvroNo.Client.Commands;

namespace EvroNo.Client.ViewModels
{
    /// <summary>
    /// Abstract base for navigable pages: it exposes toolbar commands and Load and Unload hooks,
    /// and raises ShowPage or ShowLastPage to ask whoever handles those events to navigate. The
    /// AddShowLastPageToolbarItem overloads append a back button that raises ShowLastPage.
    /// </summary>
    public abstract class PageViewModel : ViewModel
    {
        public ObservableCollection<CommandViewModel> ToolbarItems { get; protected set; }

        public virtual void Load()
        {
        }

        public virtual void Unload()
        {
        }

        /// <summary>
        /// Default caption "Back" with the left-arrow image.
        /// </summary>
        public void AddShowLastPageToolbarItem()
        {
            AddShowLastPageToolbarItem("Back","/Images/Small/left.png");
        }

        public void AddShowLastPageToolbarItem(string caption)
        {
            AddShowLastPageToolbarItem(caption, "/Images/Small/left.png");
        }

        public void AddShowLastPageToolbarItem(string caption, string imageUrl)
        {
            // This base never creates ToolbarItems, so a subclass must assign it before calling
            // this.
            ToolbarItems.Add(new CommandViewModel
            {
                DisplayName = caption,
                ImageUrl = imageUrl,
                Command = new RelayCommand(fn => OnShowLastPage())
            });
        }

        #region Navigation

        public event EventHandler<ShowPageEventArgs> ShowPage;
        protected void OnShowPage(PageViewModel page)
        {
            // The handler is copied to a local, so a handler removed between the null check and
            // the call cannot cause a null call.
            var handler = ShowPage;
            if (handler != null)
            {
                handler(this, new ShowPageEventArgs(page));
            }
        }

        public event EventHandler ShowLastPage;
        protected void OnShowLastPage()
        {
            var handler = ShowLastPage;
            if (handler != null)
            {
                // No page is passed, so the handler decides which page counts as the last one.
                handler(this, new EventArgs());
            }
        }

        #endregion

    }
}
