/*
 * Edits a text tag through a popup of selectable choices, and keeps the text Value and the
 * choices' selection in step each time the popup opens or closes. The two commands only flip
 * PopupIsOpen, and its setter does the synchronisation before storing the new state.
 */
using EvroNo.Client.Commands;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace EvroNo.Client.ViewModels
{
    public class TagEditorStringMultipleChoiceViewModel : TagEditorStringViewModel
    {
        public TagEditorStringMultipleChoiceViewModel()
        {
            this.OpenPopupCommand = new RelayCommand(obj => this.PopupIsOpen = true);
            this.ClosePopupCommand = new RelayCommand(obj => this.PopupIsOpen = false);
        }

        public ICommand OpenPopupCommand { get; private set; }

        public ICommand ClosePopupCommand { get; private set; }

        /// <summary>
        /// Inverse of AllowFreeText for binding; this class raises no change notification for it.
        /// </summary>
        public bool DoesntAllowFreeText
        {
            get { return !AllowFreeText; }
        }

        private SelectableViewModel<string>[] _choices;
        public SelectableViewModel<string>[] Choices
        {
            get { return _choices; }
            set { UpdateProperty(ref _choices, value); }
        }

        private bool _popupIsOpen;
        public bool PopupIsOpen
        {
            get { return _popupIsOpen; }
            set
            {
                // Returning on an unchanged value limits the synchronisation below to real open
                // and close transitions.
                if (_popupIsOpen == value)
                    return;

                if (_popupIsOpen)
                {
                    //Popup has just closed so update the text value
                    StringBuilder sb = new StringBuilder();
                    // Selected items are joined in array order with a comma and a space, so
                    // selecting the first and third of three choices gives "first, third".
                    foreach (var choice in _choices.Where(choice => choice.IsSelected))
                        sb.Append((sb.Length == 0 ? "" : ", ") + choice.Item);
                    Value = sb.ToString();
                }
                else
                { 
                    //Popup has just opened, so first update the choices from the text value
                    if (string.IsNullOrEmpty(Value))
                    {
                        foreach (var choice in _choices)
                            choice.IsSelected = false;
                    }
                    else
                    {
                        // Matching ignores case and surrounding spaces, so a stored entry " Blue"
                        // selects a choice "blue". An entry with no matching choice selects
                        // nothing and is lost when the popup next closes and Value is rebuilt.
                        string[] values = Value.Split(new string[] { Constants.TagSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
                        var lowerValues = values.Select(c => c.Trim().ToLower());
                        foreach (var choice in _choices)
                            choice.IsSelected = lowerValues.Contains(choice.Item.Trim().ToLower());
                    }
                }

                UpdateProperty(ref _popupIsOpen, value);
            }
        }
    }
}
