/*
 * Holds a permission entry: an identifier and read, write and delete flags, each raising change
 * notifications through UpdateProperty. The base class is abstract, and the user and group
 * subclasses add no members, so they differ only by type.
 */
using System;

namespace EvroNo.Client.ViewModels
{
    public abstract class PermissionEditorViewModel : ViewModel
    {
        #region Fields

        private Guid _identifier;
        private bool _canRead;
        private bool _canWrite;
        private bool _canDelete;

        #endregion

        #region Props
        public Guid Identifier
        {
            get { return _identifier; }
            set { UpdateProperty(ref _identifier, value, "Identifier"); }
        }

        public bool CanRead
        {
            get { return _canRead; }
            set { UpdateProperty(ref _canRead, value, "CanRead"); }
        }

        public bool CanWrite
        {
            get { return _canWrite; }
            set { UpdateProperty(ref _canWrite, value, "CanWrite"); }
        }

        public bool CanDelete
        {
            get { return _canDelete; }
            set { UpdateProperty(ref _canDelete, value, "CanDelete"); }
        }

        #endregion
    }

    /// <summary>
    /// No members are added here; the type alone separates user entries from group entries.
    /// </summary>
    public class UserPermissionEditorViewModel : PermissionEditorViewModel
    {
    }

    public class GroupPermissionEditorViewModel : PermissionEditorViewModel
    {
    }

}
