/*
 * Runs the login window. It loads saved login data, fills in the last server and login id, and on
 * Login connects to the server address the user typed. A successful login records the server and
 * login id for next time, keeps the returned session and user ids, and closes the window with
 * true. Failures show a message and, after the allowed number of attempts, close the window with
 * false.
 */
using System;
using System.Windows.Input;
using EvroNo.Common;
using EvroNo.Client.Api;
using EvroNo.Client.Commands;
using EvroNo.Client.Interfaces;

namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class LoginViewModel : WindowViewModel
    {
        #region Fields
        private readonly ILocalData _localData;
        private readonly IWindowService _windowService;
        private int _attempts;
        #endregion

        #region Constructor
        public LoginViewModel(ILocalData localData,IWindowService windowService)
        {
            _localData = localData;
            _windowService = windowService;

            _localData.Load();
            // The last used server wins. Only when it is blank and at least one server is known
            // does the first known server fill in; no last server with known servers a and b gives
            // a.
            Server = string.IsNullOrWhiteSpace(_localData.LastServer) && _localData.KnownServers.Count > 0
                         ? _localData.KnownServers[0]
                         : _localData.LastServer;
            LoginId = _localData.LastLoginId;
            _attempts = 0;

            Title = string.Format("{0} {1} Login", Constants.ShortCompanyName, Constants.ProductName);
            LoginCommand = new RelayCommand(p => Login(), p => CanLogin());
            CancelCommand = new RelayCommand(p => Cancel(),p=>true);

            if(App.RestartRequired)
            {
                windowService.ShowMessage("Lost connection with the EvroNo server.  Please log on again.",
                    "Error", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Error);
                // Cleared after showing, so the lost-connection notice appears only once.
                App.RestartRequired = false;
            }
        }
        #endregion

        #region Public Properties
        public string[] KnownServers
        {
            get { return _localData.KnownServers.ToArray(); }
        }

        public string[] KnownLoginIds
        {
            get { return _localData.KnownLoginIds.ToArray(); }
        }

        public string Title { get; private set; }
        public string Server { get; set; }
        public string LoginId { get; set; }
        public string Password { get; set; }
        public Guid SessionId { get; private set; }
        public Guid UserId { get; private set; }

        public ICommand LoginCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        #endregion

        #region Public Methods
        public bool CanLogin()
        {
            return !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(LoginId);
        }

        public void Login()
        {
            //Strip out the server name and port number
            var server = Helper.GetServerFromAddress(Server);
            // Server holds a combined address; Helper splits it into a host name and a port for
            // the API client.
            var port = Helper.GetPortFromAddress(Server);

            //Perform the login
            var api = new EvroNoApi(server, port);
            var result = api.LogIn(LoginId, Password, _localData.LastSessionId);

            if (result.WasSuccessful)
            {
                //Save the login info locally for next time
                if (!_localData.KnownServers.Contains(Server))
                    _localData.KnownServers.Add(Server);
                if (!_localData.KnownLoginIds.Contains(LoginId))
                    _localData.KnownLoginIds.Add(LoginId);
                _localData.LastLoginId = LoginId;
                _localData.LastServer = Server;
                _localData.Save();

                UserId = result.ReturnValue.UserId;
                SessionId = result.ReturnValue.SessionId;

                //Close this window
                OnClose(true);

                return;
            }
            // Only these three server messages are shown as they are; any other failure is
            // reported as a connection failure.
            if (result.Message == ErrorMessages.LoginIdRequired ||
                result.Message == ErrorMessages.InvalidUserIdAndPassword ||
                result.Message == ErrorMessages.MaximumConcurrentUsersReached)
            {
                _windowService.ShowMessage(result.Message, Title, GenericMessageBoxButton.Ok,GenericMessageBoxIcon.Error);
            }
            else
            {
                _windowService.ShowMessage(ErrorMessages.ConnectionFailed, Title, GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Error);
            }
            // Failed attempts are counted. The failure that makes the count equal MaxLoginAttempts
            // closes the window with false, leaving SessionId and UserId unset.
            if (++_attempts == Client.Constants.MaxLoginAttempts)
                OnClose(false);
        }

        public void Cancel()
        {
            OnClose(false);
        }
        #endregion
    }
}
