/*
 * Validates a nullable 64-bit integer tag value against a required flag and inclusive bounds, and
 * reports errors through the column-name indexer.
 */
using EvroNo.Common;

namespace EvroNo.Client.ViewModels
{
    public class TagEditorIntegerViewModel : TagEditorViewModel
    {
        private long? _value;
        public long? Value
        {
            get { return _value; }
            set { UpdateProperty(ref _value, value); }
        }

        /// <summary>
        /// Both bounds start at 0, so until they are assigned, any non-null Value other than 0
        /// reports an error.
        /// </summary>
        private long _minimum;
        public long Minimum
        {
            get { return _minimum; }
            set { UpdateProperty(ref _minimum, value); }
        }

        private long _maximum;
        public long Maximum
        {
            get { return _maximum; }
            set { UpdateProperty(ref _maximum, value); }
        }

        /// <summary>
        /// Null is rejected only when IsRequired is set. Otherwise the lower bound is checked
        /// before the upper, and columns other than Value fall through to the base indexer.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Value":
                        if (IsRequired && Value == null)
                            return string.Format(ErrorMessages.MetadataFieldRequired, DisplayName);
                        if (Value != null && Value < Minimum)
                            return string.Format(ErrorMessages.MetadataFieldTooLow, DisplayName, Minimum);
                        if (Value != null && Value > Maximum)
                            return string.Format(ErrorMessages.MetadataFieldTooHigh, DisplayName, Maximum);
                        break;
                    default:
                        return base[columnName];
                }

                return string.Empty;
            }
        }
    }
}
