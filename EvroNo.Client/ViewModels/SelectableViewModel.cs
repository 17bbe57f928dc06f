/*
 * Pairs an item of any type with an IsSelected flag. Setting either one goes through
 * UpdateProperty, so bound views see the change.
 */
namespace EvroNo.Client.ViewModels
{
    public class SelectableViewModel<T>:ViewModel
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { UpdateProperty(ref _isSelected, value, "IsSelected"); }
        }

        private T _item;
        public T Item
        {
            get { return _item; }
            set { UpdateProperty(ref _item, value, "Item"); }
        }
    }
}
