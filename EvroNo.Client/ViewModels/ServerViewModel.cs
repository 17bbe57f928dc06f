/*
 * Server configuration page. The constructor loads the configuration through Refresh. Each
 * property reads or writes a field of that loaded object and raises a change notification. Save
 * sends the whole object back, and validation text comes from the object's own indexer.
 */
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using System;

namespace EvroNo.Client.ViewModels
{
    public class ServerViewModel : EditPageViewModel
    {
        private readonly IApi _apiService;
        private readonly IApplicationData _applicationData;
        
        /// <summary>
        /// Replaced on each Refresh. Setters change it in place, so nothing reaches the server
        /// until Save.
        /// </summary>
        private ServerConfiguration _serverConfiguration;

        public ServerViewModel(IApplicationData applicationData, IApi apiService )
        {
            _applicationData = applicationData;
            _apiService = apiService;
            Refresh();
            DisplayName = string.Format("Setup {0} Server", Constants.BreadcrumbSeparator);
            ImageUrl = "/Images/Medium/server.png";
        }

        protected override void Refresh()
        {
            _serverConfiguration = ApiHelper.MakeCall("Get Server Configuration", () => _apiService.GetServerConfiguration(_applicationData.SessionId));
        }

        #region Properties
        /// <summary>
        /// The id and name are read-only here. Only the properties with setters are sent back
        /// changed.
        /// </summary>
        public Guid ServerId
        {
            get { return _serverConfiguration.ServerId; }
        }

        public string ServerName
        {
            get { return _serverConfiguration.ServerName; }
        }

        public string FileNamingPattern
        {
            get { return _serverConfiguration.FileNamingPattern; }
            set
            {
                _serverConfiguration.FileNamingPattern = value;
                OnPropertyChanged("FileNamingPattern");
            }
        }

        public string TempFolder
        {
            get { return _serverConfiguration.TempFolder; }
            set
            {
                _serverConfiguration.TempFolder = value;
                OnPropertyChanged("TempFolder");
            }
        }

        public bool AllowAutomaticLogin
        {
            get { return _serverConfiguration.AllowAutomaticLogin; }
            set
            {
                _serverConfiguration.AllowAutomaticLogin = value;
                OnPropertyChanged("AllowAutomaticLogin");
            }
        }

        public bool CreateAutomaticUserAccounts
        {
            get { return _serverConfiguration.CreateAutomaticUserAccounts; }
            set
            {
                _serverConfiguration.CreateAutomaticUserAccounts = value;
                OnPropertyChanged("CreateAutomaticUserAccounts");
            }
        }
        #endregion

        /// <summary>
        /// The whole configuration is sent, including fields this page does not expose.
        /// </summary>
        protected override bool Save()
        {
            return ApiHelper.MakeCall("Save Server", () => _apiService.SetServerConfiguration(_applicationData.SessionId, _serverConfiguration));
        }

        /// <summary>
        /// Returns the configuration's validation text for the named property.
        /// </summary>
        public override string this[string columnName]
        {
            get { return _serverConfiguration[columnName]; }
        }
    }
}
