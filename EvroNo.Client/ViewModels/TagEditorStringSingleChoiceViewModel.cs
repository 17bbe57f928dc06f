/*
 * Text tag editor that also holds the string choices on offer and inherits the text validation.
 */
namespace EvroNo.Client.ViewModels
{
    public class TagEditorStringSingleChoiceViewModel : TagEditorStringViewModel
    {
        private string[] _choices;
        public string[] Choices
        {
            get { return _choices; }
            set { UpdateProperty(ref _choices, value); }
        }
    }
}
