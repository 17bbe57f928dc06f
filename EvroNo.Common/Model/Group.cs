using System;
using System.Collections.Generic;

namespace EvroNo.Common.Model
{
    /// <summary>
    /// This class represents a group of users.
    /// </summary>
    public class Group : BusinessObject
    {
        #region Private instance variables

        private Guid _groupId;
        private string _groupName;

        #endregion

        #region Built-in groups

        /// <summary>
        /// The built-in administrators group; its members may do anything.
        /// </summary>
        public static readonly Group AdministratorsGroup = new Group
        {
            GroupId = new Guid("{6F0BFA05-3F63-4C4E-9B5E-0D2F1B7C2A01}"),
            GroupName = Constants.Administrators
        };

        /// <summary>
        /// The built-in users group that every user belongs to.
        /// </summary>
        public static readonly Group UsersGroup = new Group
        {
            GroupId = new Guid("{B3E3D6A2-8C55-4F0E-A8D1-5E6C7F2B9A02}"),
            GroupName = Constants.Users
        };

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Group"/> class.
        /// </summary>
        public Group()
        {
            // Setting GroupId clears IsNew, so IsNew is set again last.
            GroupId = Guid.NewGuid();
            GroupName = Constants.NewGroupName;
            Users = new List<User>();
            IsNew = true;
        }

        /// <summary>
        /// Gets or sets the group id.
        /// </summary>
        /// <value>The group id.</value>
        public Guid GroupId
        {
            get { return _groupId; }
            set { UpdateField(ref _groupId, value, "GroupId"); IsNew = false; }
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName
        {
            get { return _groupName; }
            set { UpdateField(ref _groupName, value, "GroupName"); }
        }

        /// <inherit-doc/>
        public override string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case "GroupName":
                        if (string.IsNullOrEmpty(_groupName)) return ErrorMessages.GroupNameRequired;
                        if (_groupName.Length > Constants.GroupNameMaxLength) return ErrorMessages.GroupNameTooLong;
                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <returns>The name of the group.</returns>
        public override string ToString()
        {
            return GroupName;
        }

        #region Navigation properties

        /// <summary>
        /// Gets or sets the users assigned to this group.
        /// </summary>
        /// <value>The users assigned to this group.</value>
        public virtual List<User> Users { get; set; }

        #endregion
    }
}
