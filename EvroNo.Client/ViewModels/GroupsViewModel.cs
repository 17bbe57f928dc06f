/*
 * Lists all groups from the server as GroupViewModel pages and handles adding and deleting them.
 * Each page is created through the Ninject kernel, with the group passed as the constructor
 * argument named "group" and the other parameters resolved by the kernel. Adding opens a page for
 * a new, empty Group. Deleting asks for confirmation before calling the server.
 */
using System.Collections.ObjectModel;
using Ninject;
using Ninject.Parameters;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.Interfaces;
using EvroNo.Client.Helpers;

namespace EvroNo.Client.ViewModels
{
    public class GroupsViewModel : ListPageViewModel
    {
        #region Fields
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;
        #endregion

        #region Constructor
        public GroupsViewModel(IApplicationData applicationData, IApi apiService, IWindowService windowService)
            : base("Group")
        {
            _applicationData = applicationData;
            _windowService = windowService;
            _apiService = apiService;

            DisplayName = "Setup > Groups";
            ImageUrl = "/Images/Medium/group.png";
        }
        #endregion

        #region Public Methods
        public override void RefreshItems()
        {
            var groups = ApiHelper.MakeCall("Get Groups", () => _apiService.GetAllGroups(_applicationData.SessionId));

            // When the call yields null, the previous Items stay in place.
            if (groups == null)
                return;

            var pages = new ObservableCollection<PageViewModel>();
            foreach (var group in groups)
            {
                var page = App.Kernel.Get<GroupViewModel>(new ConstructorArgument("group", group));
                pages.Add(page);
            }
            Items = pages;
        }

        public override void AddItem()
        {
            OnShowPage(App.Kernel.Get<GroupViewModel>(new ConstructorArgument("group", new Group())));
        }

        /// <summary>
        /// Only a confirmed delete that the server reports as successful removes the row and
        /// refreshes the cached groups. Answering No, or a failed call, leaves the list untouched.
        /// </summary>
        public override void DeleteItem()
        {
            if (SelectedItem == null)
                return;
            var group = (GroupViewModel)SelectedItem;

            var result = _windowService.ShowMessage("Are you sure you wish to delete the Group '" + group.GroupName + "'?", "Delete Group", GenericMessageBoxButton.YesNo, GenericMessageBoxIcon.Information);
            if (result == GenericMessageBoxResult.No)
                return;

            var success = ApiHelper.MakeCall("Delete Group", () => _apiService.DeleteGroup(_applicationData.SessionId, group.GroupId));
            if(success)
            {
                Items.Remove(SelectedItem);
                _applicationData.RefreshDataSets(Common.DataSets.Groups, _apiService);
            }
        }
        #endregion
    }
}
