/*
 * Menu entry command that can hold nested child menu entries.
 */
using System.Collections.ObjectModel;

namespace EvroNo.Client.ViewModels
{
    public class MenuItemViewModel : CommandViewModel
    {
        public ObservableCollection<MenuItemViewModel> MenuItems { get; set; }
    }

}
