/*
 * Backs an editor for a date-and-time metadata field that has a default value and an allowed
 * minimum and maximum. The column-name indexer checks the default against that range. Changing the
 * minimum, the maximum or HasDefaultValue raises a change notification for DefaultValue, so
 * anything bound to it reads the value and its error text again.
 */
using System;
using EvroNo.Common;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class MetadataFieldDateTimeViewModel
        : ViewModel
    {
        public MetadataFieldDateTimeViewModel()
        {
            DisplayName = "Date and Time";

            // The default starts at the current local time, and the bounds start at the widest
            // range the shared constants allow.
            DefaultValue = DateTime.Now;
            MinimumValue = EarliestSelectableDate;
            MaximumValue = LatestSelectableDate;
        }

        private DateTime _defaultValue;
        public DateTime DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateProperty(ref _defaultValue, value, "DefaultValue"); }
        }

        private DateTime _minimumValue;
        public DateTime MinimumValue
        {
            get { return _minimumValue; }
            set
            {
                // When UpdateProperty reports a real change, DefaultValue is announced as changed
                // too, because whether it is valid depends on this bound. The maximum setter works
                // the same way.
                if(UpdateProperty(ref _minimumValue, value, "MinimumValue"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        private DateTime _maximumValue;
        public DateTime MaximumValue
        {
            get { return _maximumValue; }
            set
            {
                if(UpdateProperty(ref _maximumValue, value, "MaximumValue"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        private bool _hasDefaultValue;
        public bool HasDefaultValue
        {
            get { return _hasDefaultValue; }
            set
            {
                // Clearing this flag turns off the range check on DefaultValue, so DefaultValue is
                // announced again to refresh its error text.
                if(UpdateProperty(ref _hasDefaultValue, value, "HasDefaultValue"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        public DateTime EarliestSelectableDate
        {
            get { return Constants.MinimumSystemDate; }
        }

        public DateTime LatestSelectableDate
        {
            get { return Constants.MaximumSystemDate; }
        }

        /// <summary>
        /// Only DefaultValue is checked, and only while HasDefaultValue is true. Both ends of the
        /// range are inclusive. A default one day past MaximumValue returns the error, but once
        /// HasDefaultValue is cleared the same value returns an empty string.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DefaultValue":
                        if(HasDefaultValue && (DefaultValue < MinimumValue || DefaultValue > MaximumValue))
                        {
                            return "Invalid Default value. Must be between Minimum and Maximum values.";
                        }
                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
