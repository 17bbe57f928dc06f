/*
 * Edits the signed-in user's preferences. Refresh fetches that user's record using the session and
 * user id, and the properties read and write the record directly, mapping unset flags to defaults.
 * Save sends the record; on success it copies the tray, minimize-on-open, animation and printer
 * settings into the shared in-memory user. Refresh must run before any property is read, since the
 * record is only assigned there.
 */
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Client.ViewModels
{
    public partial class PreferencesViewModel : EditPageViewModel
    {
        #region Fields

        private readonly IApi _apiService;
        private readonly IApplicationData _applicationData;
        /// <summary>
        /// Null until Refresh assigns it, and every preference property reads through it.
        /// </summary>
        private User _user;
        private readonly ObservableCollection<string> _printers;
        #endregion

        public PreferencesViewModel(IApplicationData applicationData, IApi apiService)
        {
            _printers = new ObservableCollection<string>();
            _applicationData = applicationData;
            _apiService = apiService;

            DisplayName = "Setup - Preferences";
            ImageUrl = "/Images/Medium/Preferences.png";
        }

        #region Properties

        public bool EnableAutomaticLogin
        {
            get { return _user.EnableAutomaticLogin ?? false; }
            set
            {
                _user.EnableAutomaticLogin = value;
                OnPropertyChanged("EnableAutomaticLogin");
            }
        }

        public bool MinimizeToSystemTray
        {
            get { return _user.MinimizeToSystemTray ?? false; }
            set
            {
                _user.MinimizeToSystemTray = value;
                OnPropertyChanged("MinimizeToSystemTray");
            }
        }

        public bool MinimizeOnOpen
        {
            get { return _user.MinimizeOnOpen ?? false; }
            set
            {
                _user.MinimizeOnOpen = value;
                OnPropertyChanged("MinimizeOnOpen");
            }
        }
        public bool AnimateScreenChanges
        {
            // Unlike the other flags, animation counts as on when the user has no stored value.
            get { return _user.AnimateScreenChanges ?? true; }
            set
            {
                _user.AnimateScreenChanges = value;
                OnPropertyChanged("AnimateScreenChanges");
            }
        }
        public string PdfPrinter
        {
            // A null printer reads as an empty string.
            get { return _user.PdfPrinter ?? ""; }
            set
            {
                _user.PdfPrinter = value;
                OnPropertyChanged("PdfPrinter");
            }
        }

        public ObservableCollection<string> AvailablePrinters
        {
            get
            {
                // The installed printers are read again on every get. The same collection instance
                // is cleared and refilled, so anything bound to it keeps the same object.
                _printers.Clear();
                foreach (var printer in PrinterSettings.InstalledPrinters)
                    _printers.Add(printer.ToString());
                return _printers;
            }
        }
        #endregion

        #region Overrides

        protected override void Refresh()
        {
            _user = ApiHelper.MakeCall("Get User", () => _apiService.GetUser(_applicationData.SessionId, _applicationData.User.UserId));
        }

        protected override bool Save()
        {
            var wasSuccessful = ApiHelper.MakeCall("Save User", () => _apiService.SaveUser(_applicationData.SessionId, _user));

            // The shared user is updated only when the saved record belongs to the signed-in user;
            // automatic login is not copied.
            if (wasSuccessful && _user.UserId == _applicationData.User.UserId)
            {
                _applicationData.User.MinimizeToSystemTray = _user.MinimizeToSystemTray;
                _applicationData.User.MinimizeOnOpen = _user.MinimizeOnOpen;
                _applicationData.User.AnimateScreenChanges = _user.AnimateScreenChanges;
                _applicationData.User.PdfPrinter = _user.PdfPrinter;
            }

            return wasSuccessful;
        }
        #endregion
    }
}
