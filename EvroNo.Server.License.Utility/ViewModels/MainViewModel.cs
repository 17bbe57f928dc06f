/*
 * Is the view model for the main licence window. It reads the current licence through
 * EvroNo.Server.Api.License into string properties for display, converting counts with ToString
 * and flags to the words Enabled or Disabled. Shown values are always re-read from a newly built
 * License object, never patched in place. The close command instead raises the inherited Close
 * event, which the window service turns into closing the window.
 */
using System.Windows.Input;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Server.License.Utility.Commands;
using EvroNo.Server.Api;

namespace EvroNo.Server.License.Utility.ViewModels
{
    public class MainViewModel : WindowViewModel
    {
        private readonly IFileManager _fileManager;
        private readonly ILogger _logger;

        private string _serialNumber;
        private string _user;
        private string _organization;
        private string _edition;
        private string _machineHash;
        private string _maximumDocuments;
        private string _allowFullSqlServer;
        private string _allowTenPlusTags;
        private string _allowMultipleCabinets;
        private string _concurrentUsers;
        private bool _showActivate;
        private bool _showDeactivate;

        #region Constructors

        /// <summary>
        /// Each licence command runs the License method of the same name and then reads the
        /// licence again; the close command closes the window.
        /// </summary>
        public MainViewModel(IFileManager fileManager, ILogger logger)
        {
            // save logger
            _logger = logger;

            // save file manager
            _fileManager = fileManager;

            // set title
            Title = string.Format("{0} - License Utility", Constants.ProductName);

            // No can-execute predicates are given, so all five commands are always enabled.
            ChangeSerialNumberCommand = new RelayCommand(ChangeSerialNumber);
            ActivateCommand = new RelayCommand(Activate);
            DeactivateCommand = new RelayCommand(Deactivate);
            ResetCommand = new RelayCommand(Reset);
            // Passes false, which WindowViewModel.OnClose stores in WindowResult before raising
            // Close.
            CloseCommand = new RelayCommand(o => OnClose(false));

            // Reads the licence once during construction, so the properties already hold values
            // when the window is shown with this view model.
            RefreshInformation();
        }

        private void RefreshInformation()
        {
            // A new License is built on every refresh, so the values come from its own reading
            // rather than from the instance a command just used. It receives the logger and true;
            // Activate and Deactivate pass false instead.
            var license = new EvroNo.Server.Api.License(_logger, true);

            Edition = license.Edition;
            // Counts are turned into display text with ToString.
            ConcurrentUsers = license.MaximumConcurrentSessions.ToString();
            MaximumDocuments = license.MaximumDocuments.ToString();
            // Each flag becomes the word Enabled when true and Disabled when false; for example,
            // AllowMoreThan10Tags false shows as Disabled under AllowTenPlusTags.
            AllowFullSqlServer = license.AllowFullSqlServer ? "Enabled" : "Disabled";
            AllowTenPlusTags = license.AllowMoreThan10Tags ? "Enabled" : "Disabled";
            AllowMultipleCabinets = license.AllowMultipleCabinets ? "Enabled" : "Disabled";
            SerialNumber = license.SerialNumber;
            User = license.User;
            Organization = license.Organization;
        }

        #endregion

        public IApi ServerApi { get; set; }

        /// <summary>
        /// The title of the window
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// These setters are private and pass the property name as a string, so renaming a property
        /// means changing its literal to match. Only RefreshInformation and Reset assign them.
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            private set { UpdateProperty(ref _serialNumber, value, "SerialNumber"); }
        }

        public string User
        {
            get { return _user; }
            private set { UpdateProperty(ref _user, value, "User"); }
        }

        public string Organization
        {
            get { return _organization; }
            private set { UpdateProperty(ref _organization, value, "Organization"); }
        }

        public string Edition
        {
            get { return _edition; }
            private set { UpdateProperty(ref _edition, value, "Edition"); }
        }

        public string MachineHash
        {
            get { return _machineHash; }
            private set { UpdateProperty(ref _machineHash, value, "MachineHash"); }
        }

        public string ConcurrentUsers
        {
            get { return _concurrentUsers; }
            private set { UpdateProperty(ref _concurrentUsers, value, "ConcurrentUsers"); }
        }

        public string MaximumDocuments
        {
            get { return _maximumDocuments; }
            private set { UpdateProperty(ref _maximumDocuments, value, "MaximumDocuments"); }
        }

        public string AllowFullSqlServer
        {
            get { return _allowFullSqlServer; }
            private set { UpdateProperty(ref _allowFullSqlServer, value, "AllowFullSqlServer"); }
        }

        public string AllowTenPlusTags
        {
            get { return _allowTenPlusTags; }
            private set { UpdateProperty(ref _allowTenPlusTags, value, "AllowTenPlusTags"); }
        }

        public string AllowMultipleCabinets
        {
            get { return _allowMultipleCabinets; }
            private set { UpdateProperty(ref _allowMultipleCabinets, value, "AllowMultipleCabinets"); }
        }

        #region Commands

        /// <summary>
        /// Bound by the view; each command is created once in the constructor and never replaced.
        /// </summary>
        public ICommand ChangeSerialNumberCommand { get; private set; }
        public ICommand ActivateCommand { get; private set; }
        public ICommand DeactivateCommand { get; private set; }
        public ICommand ResetCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        #endregion

        #region Visibility
        public bool ShowChangeSerialNumber { get; private set; }
        public bool ShowActivate
        {
            get { return _showActivate; }
            private set { UpdateProperty(ref _showActivate, value, "ShowActivate"); }
        }

        public bool ShowDeactivate
        {
            get { return _showDeactivate; }
            private set { UpdateProperty(ref _showDeactivate, value, "ShowDeactivate"); }
        }
        public bool ShowReset { get; private set; }
        #endregion

        #region Commands

        /// <summary>
        /// Silent is cleared on this instance before ChangeSerialNumber is called. Like the other
        /// commands, it passes null for the logger, while RefreshInformation passes _logger.
        /// </summary>
        private void ChangeSerialNumber(object obj)
        {
            var license = new EvroNo.Server.Api.License(null, true);
            license.Silent = false;
            license.ChangeSerialNumber();

            RefreshInformation();
        }

        private void Activate(object obj)
        {
            // Activate and Deactivate pass false as the second constructor argument, where the
            // other License objects here pass true.
            var license = new EvroNo.Server.Api.License(null, false);
            license.Activate();

            RefreshInformation();
        }

        private void Deactivate(object obj)
        {
            var license = new EvroNo.Server.Api.License(null, false);
            license.Deactivate();

            RefreshInformation();
        }

        private void Reset(object obj)
        {
            var license = new EvroNo.Server.Api.License(null, true);
            // The reread that follows sets SerialNumber again from the licence, so the displayed
            // value ends as whatever the reset licence reports.
            license.Reset();

            SerialNumber = string.Empty;

            RefreshInformation();
        }
        #endregion

    }
}
