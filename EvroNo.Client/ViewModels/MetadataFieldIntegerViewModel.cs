/*
 * Holds the settings of an integer tag: a default value and a minimum and maximum. The default is
 * checked against both bounds through the validation indexer. A new instance starts with the
 * bounds 0 to 100 and a default of 0.
 */
namespace EvroNo.Client.ViewModels
{
    public class MetadataFieldIntegerViewModel : ViewModel
    {
        #region Fields

        private long _defaultValue;
        private long _minimumValue;
        private long _maximumValue;

        #endregion

        public MetadataFieldIntegerViewModel()
        {
            DisplayName = "Integer Number";
            MinimumValue = 0;
            MaximumValue = 100;
        }

        #region Properties

        public long DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateProperty(ref _defaultValue, value, "DefaultValue"); }
        }

        public long MinimumValue
        {
            get { return _minimumValue; }
            set 
            { 
                // The default's validity depends on this bound, so when UpdateProperty returns
                // true, listeners of DefaultValue are told to re-read it.
                if(UpdateProperty(ref _minimumValue, value, "MinimumValue"))
                    OnPropertyChanged("DefaultValue");
            }
        }

        public long MaximumValue
        {
            get { return _maximumValue; }
            set 
            { 
                if(UpdateProperty(ref _maximumValue, value, "MaximumValue"))
                    OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// The full long range is exposed as double values, as the outer limits for the minimum,
        /// maximum and default.
        /// </summary>
        public double LowestSelectableNumber
        {
            get { return long.MinValue; }
        }

        public double HighestSelectableNumber
        {
            get { return long.MaxValue; }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns an empty string when valid. Only DefaultValue is checked: with Minimum 0 and
        /// Maximum 100, a default of 150 returns the message, while 0 or 100 pass because the
        /// bounds are inclusive.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;

                switch (columnName)
                {
                    case "DefaultValue":
                        if (DefaultValue < MinimumValue || DefaultValue > MaximumValue)
                            return "Invalid Default value. Must be between Minimum and Maximum values.";
                        break;
                }

                return error;
            }
        }
        #endregion
    }

}
