/*
 * Holds the default value of a boolean metadata field, and reports changes to it through
 * UpdateProperty so bound views see them.
 */
using System;

namespace EvroNo.Client.ViewModels
{
    public class MetadataFieldBooleanViewModel
        : ViewModel
    {
        public MetadataFieldBooleanViewModel()
        {
            DisplayName = "Boolean";
        }

        private bool _defaultValue;
        public bool DefaultValue
        {
            get { return _defaultValue; }
            set { UpdateProperty(ref _defaultValue, value, "DefaultValue"); }
        }
    }
}
