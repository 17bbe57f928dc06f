/*
 * Backs an editor for a decimal-number metadata field that has a default, an inclusive minimum and
 * maximum, and a number of decimal places. It starts with a range of 0 to 100 and two decimal
 * places. Changing the bounds or the decimal places announces DefaultValue again, so its error
 * text from the indexer is read again.
 */
using System;

namespace EvroNo.Client.ViewModels
{
    public class MetadataFieldFloatViewModel
        : ViewModel
    {
        public MetadataFieldFloatViewModel()
        {
            DisplayName = "Decimal Number";
            MinimumValue = 0;
            MaximumValue = 100;
            DecimalPlaces = 2;
        }

        private double _defaultValue;
        public double DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateProperty(ref _defaultValue, value, "DefaultValue"); }
        }

        private double _minimumValue;
        public double MinimumValue
        {
            get { return _minimumValue; }
            set
            {
                // Announcing DefaultValue after a real change lets bindings pick up a new
                // validation result. The maximum and DecimalPlaces setters do the same.
                if(UpdateProperty(ref _minimumValue, value, "MinimumValue"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        private double _maximumValue;
        public double MaximumValue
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

        private int _decimalPlaces;
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                if(UpdateProperty(ref _decimalPlaces, value, "DecimalPlaces"))
                {
                    OnPropertyChanged("DefaultValue");
                }
            }
        }

        /// <summary>
        /// The selectable limits cover the whole double range, not any bound specific to the field.
        /// </summary>
        public double LowestSelectableNumber
        {
            get { return double.MinValue; }
        }

        public double HighestSelectableNumber
        {
            get { return double.MaxValue; }
        }


        /// <summary>
        /// Unlike the date field, this range check always applies. With the constructor's 0 and
        /// 100, a default of 100 passes because both ends are inclusive, while 100.5 returns the
        /// error. DecimalPlaces plays no part in the check.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DefaultValue":
                        if(DefaultValue < MinimumValue || DefaultValue > MaximumValue)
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
