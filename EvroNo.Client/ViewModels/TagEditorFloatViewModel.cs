/*
 * Validates a nullable double tag value against a required flag and inclusive bounds, and keeps a
 * decimal-place count alongside the value for binding.
 */
using EvroNo.Common;
using Telerik.Windows.Data;

namespace EvroNo.Client.ViewModels
{
    public class TagEditorFloatViewModel : TagEditorViewModel
    {
        private double _minimum;
        public double Minimum
        {
            get { return _minimum; }
            set { UpdateProperty(ref _minimum, value); }
        }

        private double _maximum;
        public double Maximum
        {
            get { return _maximum; }
            set { UpdateProperty(ref _maximum, value); }
        }

        private double? _value;
        public double? Value
        {
            get { return _value; }
            set { UpdateProperty(ref _value, value); }
        }

        private int _decimalPlaces;
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { UpdateProperty(ref _decimalPlaces, value); }
        }

        /// <summary>
        /// Returns the first failing rule for Value, or an empty string when it passes. For
        /// example, with Minimum 0 and Maximum 10, a Value of 12.5 yields the too-high message
        /// naming 10, while 10 itself passes. If Minimum exceeds Maximum, every non-null value
        /// fails and the too-low message wins because it is checked first.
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
