/*
 * Edits one group as a page. GroupName reads and writes the wrapped Group object directly, so the
 * page's edits, the validation through the indexer and the data Save sends all share that single
 * instance. Refresh reloads the name from the server for existing groups. A successful Save
 * refreshes the application's cached groups and returns to the previous page.
 */
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.Interfaces;
using EvroNo.Client.Helpers;

namespace EvroNo.Client.ViewModels
{
    public class GroupViewModel : EditPageViewModel
    {
        #region Fields
        private readonly IApi _apiService;
        private readonly IWindowService _windowService;
        private readonly IApplicationData _applicationData;
        private readonly Group _group;
        #endregion

        #region Constructor
        public GroupViewModel(Group group, IApplicationData applicationData, IApi apiService, IWindowService windowService)
        {
            _applicationData = applicationData;
            _apiService = apiService;
            _windowService = windowService;

            // The title uses the name at construction; a later rename does not change it.
            DisplayName = "Setup > Groups > " + group.GroupName;
            _group = group;
            ImageUrl = "/Images/Medium/group.png";
            AddCancelToolbarItem();
        }
        #endregion

        #region Public Properties
        public System.Guid GroupId
        {
            get { return _group.GroupId; }
        }

        public string GroupName
        {
            get { return _group.GroupName; }
            set
            {
                _group.GroupName = value;
                OnPropertyChanged("GroupName");
            }
        }
        #endregion

        #region Protected Methods
        protected override void Refresh()
        {
            // A new group has nothing on the server yet, so it is shown as it is instead of being
            // fetched; a failed fetch leaves the name unchanged.
            var group = _group.IsNew
                            ? _group
                            : ApiHelper.MakeCall("Get Group",
                                () => _apiService.GetGroup(_applicationData.SessionId, _group.GroupId));
            if (group == null)
                return;
            GroupName = group.GroupName;
        }

        /// <summary>
        /// An invalid group is not sent to the server. A successful save refreshes the cached
        /// Groups data set so other pages see the change. A failure shows the server's message and
        /// keeps the page open.
        /// </summary>
        protected override bool Save()
        {
            if (!_group.IsValid)
                return false;

            var result = _apiService.SaveGroup(_applicationData.SessionId, _group);
            if (result.WasSuccessful)
            {
                _applicationData.RefreshDataSets(Common.DataSets.Groups, _apiService);
                OnShowLastPage();
            }
            else
            {
                _windowService.ShowMessage(result.Message, "Save Group", GenericMessageBoxButton.Ok,
                                            GenericMessageBoxIcon.Error);
            }

            return result.WasSuccessful;
        }
        #endregion

        #region Indexing
        /// <summary>
        /// Field errors come from the Group itself, so its validation rules apply here unchanged.
        /// </summary>
        public override string this[string columnName]
        {
            get { return _group[columnName]; }
        }
        #endregion
    }
}
