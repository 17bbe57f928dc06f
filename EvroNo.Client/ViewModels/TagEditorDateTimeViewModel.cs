/*
 * Validates a nullable date-time tag value against a required flag and an inclusive minimum and
 * maximum. Each of these is a bindable property set through UpdateProperty, and problems are
 * reported through the column-name indexer.
 */
using EvroNo.Common;
using System;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class TagEditorDateTimeViewModel : TagEditorViewModel
    {
        private DateTime? _value;
        public DateTime? Value
        {
            get { return _value; }
            set { UpdateProperty(ref _value, value); }
        }

        private DateTime _minimum;
        public DateTime Minimum
        {
            get { return _minimum; }
            set { UpdateProperty(ref _minimum, value); }
        }

        private DateTime _maximum;
        public DateTime Maximum
        {
            get { return _maximum; }
            set { UpdateProperty(ref _maximum, value); }
        }

        /// <summary>
        /// Checks run in a fixed order: required, then too early, then too late. Only the first
        /// failure is returned, and a null Value that is not required passes. Both bounds are
        /// inclusive, so a Value equal to Minimum or Maximum is accepted. The bound in the message
        /// is formatted with the system date format, and columns other than Value are passed to the
        /// base indexer.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Value":
                        if (IsRequired && !Value.HasValue)
                            return string.Format(ErrorMessages.MetadataFieldRequired, DisplayName);
                        if (Value.HasValue && Value < Minimum)
                            return string.Format(ErrorMessages.MetadataFieldTooEarly, DisplayName, Minimum.ToString(Constants.SystemDateFormat));
                        if (Value.HasValue && Value > Maximum)
                            return string.Format(ErrorMessages.MetadataFieldTooLate, DisplayName, Maximum.ToString(Constants.SystemDateFormat));
                        break;
                    default:
                        return base[columnName];
                }

                return string.Empty;
            }
        }
    }
}
