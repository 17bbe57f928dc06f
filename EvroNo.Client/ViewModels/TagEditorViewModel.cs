/*
 * Base for tag editors: each one is tied to a metadata field by its id and carries a required
 * flag, and both raise change notifications through UpdateProperty, while subclasses add the
 * value.
 */
using System;

namespace EvroNo.Client.ViewModels
{
    public abstract class TagEditorViewModel : ViewModel
    {
        private Guid _metadataFieldId;
        private bool _isRequired;

        #region Properties

        public Guid MetadataFieldId
        {
            get { return _metadataFieldId; }
            set
            {
                UpdateProperty(ref _metadataFieldId, value, "MetadataFieldId");
            }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                UpdateProperty(ref _isRequired, value, "IsRequired");
            }
        }

        #endregion    
    }
}
