/*
 * Tag editor for a yes/no field that adds one bindable Value, raising change notification through
 * UpdateProperty.
 */
namespace EvroNo.Client.ViewModels
{
    public class TagEditorBooleanViewModel : TagEditorViewModel
    {
        private bool _value;

        #region Properties

        public bool Value
        {
            get { return _value; }
            set
            {
                UpdateProperty(ref _value, value, "Value");
            }
        }

        #endregion
    }
}
