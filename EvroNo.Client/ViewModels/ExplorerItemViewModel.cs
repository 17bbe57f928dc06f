/*
 * Describes one node of an explorer tree. Each node carries selectable, selected and expanded
 * flags that raise change notifications through UpdateProperty, plus a list of child nodes of the
 * same type. A new node is selectable and shows a bullet image until told otherwise.
 */
using System.Collections.ObjectModel;

namespace EvroNo.Client.ViewModels
{
    public class ExplorerItemViewModel : CommandViewModel
    {
        #region Fields

        private bool _isSelectable;
        private bool _isSelected;
        private bool _isExpanded;

        #endregion

        public ExplorerItemViewModel()
        {
            ImageUrl = "/Images/Small/bullet.png";
            IsSelectable = true;
        }

        #region Properties

        public bool IsSelectable
        {
            get { return _isSelectable; }
            set { UpdateProperty(ref _isSelectable, value, "IsSelectable"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { UpdateProperty(ref _isSelected, value, "IsSelected"); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { UpdateProperty(ref _isExpanded, value, "IsExpanded"); }
        }

        /// <summary>
        /// The constructor does not create this list, so it stays null until a caller assigns one.
        /// </summary>
        public ObservableCollection<ExplorerItemViewModel> ExplorerItems { get; set; }

        #endregion
    }

}
