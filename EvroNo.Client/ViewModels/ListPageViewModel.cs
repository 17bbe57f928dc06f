/*
 * Base page for editable lists. The constructor builds four toolbar commands (add, edit, delete,
 * refresh) labelled with the given item name and starts with an empty Items collection. Subclasses
 * supply the behaviour by overriding AddItem, EditItem, DeleteItem and RefreshItems. Load calls
 * RefreshItems, so the list is filled when the page loads. By default EditItem navigates to the
 * selected item, and the other three overrides do nothing.
 */
using System.Collections.ObjectModel;
using EvroNo.Client.Commands;

namespace EvroNo.Client.ViewModels
{
    public partial class ListPageViewModel : PageViewModel
    {
        public ListPageViewModel(string itemName)
        {
            // With itemName "User" the labels are "Add User", "Edit User" and "Delete User"; edit
            // and delete can execute only while SelectedItem is not null.
            ToolbarItems = new ObservableCollection<CommandViewModel>
            {
                new CommandViewModel
                {
                    DisplayName = "Add " + itemName,
                    ImageUrl = @"/Images/Small/add.png",
                    Command = new RelayCommand(fn => AddItem())
                },

                new CommandViewModel
                {
                    DisplayName = "Edit " + itemName,
                    ImageUrl = @"/Images/Small/edit.png",
                    Command = new RelayCommand(fn => Edit(), fn => SelectedItem != null)
                },

                new CommandViewModel
                {
                    DisplayName = "Delete " + itemName,
                    ImageUrl = @"/Images/Small/delete.png",
                    Command = new RelayCommand(fn => Delete(), fn => SelectedItem != null)
                },

                new CommandViewModel
                {
                    DisplayName = "Refesh",
                    ImageUrl = @"/Images/Small/refresh.png",
                    Command = new RelayCommand(fn => RefreshItems())
                }
            };
            // Items starts empty rather than null, so bindings and subclasses can use it straight
            // away.
            Items = new ObservableCollection<PageViewModel>();
        }

        private ObservableCollection<PageViewModel> _items;
        public ObservableCollection<PageViewModel> Items { get { return _items;} 
            set { UpdateProperty(ref _items, value, "Items"); } }

        private PageViewModel _selectedItem;
        public PageViewModel SelectedItem { get { return _selectedItem; } set { UpdateProperty(ref _selectedItem, value, "SelectedItem"); } }

        public virtual void AddItem()
        {
        }

        /// <summary>
        /// The guard means EditItem overrides can rely on SelectedItem being set, even if Edit runs
        /// without the command's can-execute check.
        /// </summary>
        void Edit()
        {
            if (SelectedItem == null)
            {
                return;
            }

            EditItem();
        }

        public virtual void EditItem()
        {
            // The selected item is itself a PageViewModel, so it is raised through ShowPage as the
            // page to show.
            OnShowPage(SelectedItem);
        }

        /// <summary>
        /// The same guard protects DeleteItem overrides from a null selection.
        /// </summary>
        void Delete()
        {
            if (SelectedItem == null)
            {
                return;
            }

            DeleteItem();
        }

        public virtual void DeleteItem()
        {
        }

        public virtual void RefreshItems()
        {
        }

        public override void Load()
        {
            RefreshItems();
        }
    }
}
