/*
 * Lists all users for the setup screen, opens a UserViewModel to add a user, and deletes the
 * selected user after confirmation. Each user is wrapped in a UserViewModel resolved from the
 * application's Ninject kernel, with the User passed as the "user" constructor argument. After a
 * delete, the shared Users data set is refreshed.
 */
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvroNo.Client.Helpers;
using Ninject;
using Ninject.Parameters;
using EvroNo.Common.Model;
using EvroNo.Client.Views;
using EvroNo.Common.Interfaces;

namespace EvroNo.Client.ViewModels
{
    public class UsersViewModel : ListPageViewModel
    {
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;

        public UsersViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService)
            : base("User")
        {
            this._applicationData = applicationData;
            this._windowService = windowService;
            this._apiService = apiService;

            DisplayName = string.Format("Setup {0} Users", Constants.BreadcrumbSeparator);
            ImageUrl = "/Images/Medium/user.png";
        }

        public override void RefreshItems()
        {
            var users = ApiHelper.MakeCall<List<User>>(
                "Get Users",
                () => _apiService.GetAllUsers(_applicationData.SessionId)
                );

            // A failed fetch leaves the current Items untouched rather than clearing the list.
            if (users == null)
                return;

            var items = new ObservableCollection<PageViewModel>();
            foreach (var user in users)
            {
                var userViewModel = App.Kernel.Get<UserViewModel>(new ConstructorArgument("user", user));
                items.Add(userViewModel);
            }

            // The whole collection is replaced, so earlier UserViewModel instances are not reused.
            Items = items;
        }

        public override void AddItem()
        {
            // The new page wraps a fresh User object and is shown without being added to Items.
            OnShowPage(App.Kernel.Get<UserViewModel>(new ConstructorArgument("user", new User())));
        }

        public override void DeleteItem()
        {
            if (this.SelectedItem == null)
                return;
            // The cast relies on Items built by RefreshItems holding only UserViewModel instances.
            var user = (UserViewModel)SelectedItem;

            var messageBoxResult = _windowService.ShowMessage(
                string.Format("Are you sure you wish to delete the user '{0} {1}'?", user.FirstNames, user.LastName),
                "Delete User",
                GenericMessageBoxButton.YesNo,
                GenericMessageBoxIcon.Information);
            // Only an explicit No cancels; any other result goes on to the delete.
            if (messageBoxResult == GenericMessageBoxResult.No)
                return;

            var deleted = ApiHelper.MakeCall(
                "Delete User",
                () => _apiService.DeleteUser(_applicationData.SessionId, user.UserId)
                );

            if (deleted)
            {
                // The row is removed locally instead of reloading the list, and the cached Users
                // data set is refreshed afterwards.
                this.Items.Remove(this.SelectedItem);

                _applicationData.RefreshDataSets(DataSets.Users, _apiService);
            }
        }
    }
}
