/*
 * Edits one user account: Refresh loads the user and its group memberships from the API, and Save
 * writes the user, then its groups, and refreshes the cached user list. Most editable properties
 * write straight into the wrapped User object, so that object is what Save sends. The password
 * pair lives only in this view model until Save turns it into a hash. The password columns are
 * validated here, and every other column is delegated to the User object's indexer.
 */
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using Ninject;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace EvroNo.Client.ViewModels
{
    public class UserViewModel : EditPageViewModel
    {
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;
        private readonly User _user;
        
        public UserViewModel(User user, IApplicationData applicationData, IApi apiService, IWindowService windowService)
        {
            this._applicationData = applicationData; 
            this._apiService = apiService;
            this._windowService = windowService;
            this._user = user;

            // The breadcrumb title is built once at construction from the user's full name and is
            // not updated when the names are edited.
            DisplayName = string.Format("Setup {0} Users {0} {1}", Constants.BreadcrumbSeparator, user.FullName);
            ImageUrl = "/Images/Medium/user.png";
            AddCancelToolbarItem();
        }

        public Guid UserId { get { return this._user.UserId; } }

        public string LoginId { 
            get { return _user.LoginId; } 
            // Writes through to the wrapped User, so the change reaches the model immediately
            // rather than on Save.
            set { _user.LoginId = value; OnPropertyChanged("LoginId"); } 
        }

        public bool IsActive
        {
            get { return _user.IsActive; }
            set { _user.IsActive = value; OnPropertyChanged("IsActive"); }
        }

        public string FirstNames
        {
            get { return _user.FirstNames; }
            set { _user.FirstNames = value; OnPropertyChanged("FirstNames"); }
        }

        public string LastName
        {
            get { return _user.LastName; }
            set { _user.LastName = value; OnPropertyChanged("LastName"); }
        }

        public bool? EnableAutomaticLogin
        {
            get { return _user.EnableAutomaticLogin; }
            set { _user.EnableAutomaticLogin = value; OnPropertyChanged("EnableAutomaticLogin"); }
        }
        
        private string _password;
        public string Password
        {
            get { return _password; }
            set { UpdateProperty(ref _password, value); }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { UpdateProperty(ref _confirmPassword, value); }
        }

        public ObservableCollection<SelectableViewModel<GroupViewModel>> Groups { get; private set; }

        protected override void Refresh()
        {
            // A new user is not fetched. An existing one is reloaded, falling back to the wrapped
            // User if the call yields null. Copying through the setters below writes the fetched
            // values into the wrapped User, and the password fields are cleared on every refresh.
            var user = _user.IsNew ? _user : ApiHelper.MakeCall(
                "Get User",
                () => _apiService.GetUser(_applicationData.SessionId, _user.UserId)
                ) ?? _user;
            IsActive = user.IsActive;
            LoginId = user.LoginId;
            FirstNames = user.FirstNames;
            LastName = user.LastName;
            EnableAutomaticLogin = user.EnableAutomaticLogin;
            Password = null;
            ConfirmPassword = null;

            var allGroups = _applicationData.Groups;

            // A new user starts in the built-in users group only. A failed lookup for an existing
            // user gives an empty list, so no group is ticked.
            var userGroups = !_user.IsNew ? ApiHelper.MakeCall(
                "Get User Groups",
                () => _apiService.GetUserGroups(_applicationData.SessionId, user.UserId)
                ) : new List<Group> { Group.UsersGroup };
            if (userGroups == null)
                userGroups = new List<Group>();

            var groups = new ObservableCollection<SelectableViewModel<GroupViewModel>>();
            // Every application group gets a selectable entry, ticked when its GroupId appears
            // among the user's groups. Any property change on an entry sets ChangesMade.
            foreach (var group in allGroups)
            {
                var localGroup = group;
                var selectableUg = new SelectableViewModel<GroupViewModel> 
                { 
                    IsSelected = userGroups.Any(ug => ug.GroupId == localGroup.GroupId), 
                    Item = App.Kernel.Get<GroupViewModel>(new Ninject.Parameters.ConstructorArgument("group", group)) 
                };
                selectableUg.Item.DisplayName = group.GroupName;
                selectableUg.PropertyChanged += (sender, args) => { this.ChangesMade = true; };

                groups.Add(selectableUg);
            }

            Groups = groups;
        }

        protected override bool Save()
        {
            // Nothing is sent when the User model reports itself invalid.
            if (!_user.IsValid)
                return false;

            // Check if password should be updated
            if (_user.IsNew || (!string.IsNullOrWhiteSpace(Password) && Password == ConfirmPassword))
                _user.LoginPasswordHash = EvroNo.Common.Helper.CreateMd5Hash(Password);

            var response = _apiService.SaveUser(_applicationData.SessionId, _user);
            if (response.WasSuccessful)
            {
                // Keeps the session's current user in step when the logged-in user edits their own
                // account.
                if (_user.UserId == _applicationData.User.UserId)
                    _applicationData.User = _user;

                // Pairs every entry with every application group and keeps the selected entries
                // whose GroupId matches, so the list holds the application's own Group objects.
                // With 4 groups this checks 16 pairs.
                var userGroups = Groups.SelectMany(ug => _applicationData.Groups, (ug, g) => new { 
                    ug = ug, 
                    g = g 
                }).Where(pair => pair.ug.IsSelected && pair.ug.Item.GroupId == pair.g.GroupId).Select(pair => pair.g).ToList();

                response = _apiService.SetUserGroups(_applicationData.SessionId, _user.UserId, userGroups);
                if (response.WasSuccessful)
                {
                    if (_user.UserId == _applicationData.User.UserId)
                        _applicationData.User.Groups = userGroups;

                    _applicationData.RefreshDataSets(DataSets.Users, _apiService);

                    OnShowLastPage();
                }
            }

            // The message comes from whichever call failed; a failed user save skips the group
            // update entirely.
            if (!response.WasSuccessful)
                _windowService.ShowMessage(response.Message, "Save Tag", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Warning);

            return response.WasSuccessful;
        }


        public override string this[string columnName]
        {
            get {
                switch (columnName)
                {
                    case "Password":
                    case "ConfirmPassword":
                        // Both password columns report the same mismatch. For an existing user a
                        // blank Password never raises it, even when ConfirmPassword has text.
                        if ((_user.IsNew || !string.IsNullOrWhiteSpace(_password)) && _password != _confirmPassword)
                            return "Passwords do not match";
                        break;

                    default:
                        return _user[columnName];
                }

                return "";
            }
        }
    }
}
