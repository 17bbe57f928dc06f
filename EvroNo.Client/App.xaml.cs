/*
 * Starts the WPF client. When configured for a single instance, it first checks a named system
 * event to see whether another copy is already running. It then tries a silent login as the
 * current Windows account against the last server stored in local data, and shows a login window
 * if that fails. Both paths end in StartupClient, which rebinds the API for the chosen server,
 * fills the application data and opens the main window. Every step resolves its services from the
 * one static Kernel, so binding changes made there affect all later lookups.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using EvroNo.Client.Api;
using EvroNo.Client.Helpers;
using EvroNo.Client.Interfaces;
using EvroNo.Client.Modules;
using EvroNo.Client.Resources;
using EvroNo.Client.ViewModels;
using EvroNo.Client.Windows;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using Ninject;
using Telerik.Windows.Controls;

namespace EvroNo.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the thread that constructed App, which is the thread IsRunningOnStartupThread
        /// compares the current thread against.
        /// </summary>
        private static Thread _startupThread;
        [NotNull]
        public static EventWaitHandle InstanceEvent;
        /// <summary>
        /// Shared container built from DefaultModule; StartupClient later replaces its IApi binding
        /// and adds a named IWindow binding.
        /// </summary>
        public static readonly IKernel Kernel = new StandardKernel(new DefaultModule());

        public App()
        {
            _startupThread = Thread.CurrentThread;

            StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Office_BlueTheme();
        }

        public static bool IsRunningOnStartupThread()
        {
            return Thread.CurrentThread == _startupThread;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string allowMultipleInstances = ConfigurationManager.AppSettings["AllowMultipleInstances"];
            // A missing, blank or "false" (any casing) setting means single-instance mode; any
            // other value, such as "true", skips the check and leaves InstanceEvent unassigned.
            if (string.IsNullOrWhiteSpace(allowMultipleInstances) || allowMultipleInstances.ToLower() == "false")
            {
                bool isNewInstance;               
                // Named auto-reset event visible across processes; isNewInstance comes back false
                // when another process created it first.
                InstanceEvent = new EventWaitHandle(false, EventResetMode.AutoReset, "EvroNoInstanceEvent", out isNewInstance);

                if (isNewInstance == false)
                {
                    // Signals the existing process through the shared event, then shuts this one
                    // down; the return keeps Logon from running.
                    InstanceEvent.Set();
                    Current.Shutdown();
                    return;
                }
            }

            Logon();
        }

        public static bool RestartRequired { get; set; }

        public static void Logon()
        {
            // A successful automatic login has already shown the main window, so the login window
            // is skipped.
            if(PerformAutomaticLogin())
                return;
            IWindowService _windowService = Kernel.Get<IWindowService>();
            _windowService.ShowWindow(new LoginWindow(), Kernel.Get<LoginViewModel>(),
                                      new Action<LoginViewModel>(OnLoginWindowClosing));
        }

        static void OnLoginWindowClosing(LoginViewModel viewModel)
        {
            // A false WindowResult leaves without starting the client, so nothing else opens.
            if (!viewModel.WindowResult)
                return;

            StartupClient(viewModel.Server, viewModel.SessionId, viewModel.UserId);
        }

        private static bool PerformAutomaticLogin()
        {
            ILocalData _localData = Kernel.Get<ILocalData>();
            _localData.Load();

            // Load runs first so LastServer reflects saved data; with no stored server no
            // automatic attempt is made.
            if (string.IsNullOrWhiteSpace(_localData.LastServer))
                return false;

            Session session = AttemptAutomaticLogin(_localData.LastServer);
            if (session != null)
            {
                StartupClient(_localData.LastServer, session.SessionId, session.UserId);
                return true;
            }
            
            return false;
        }

        private static Session AttemptAutomaticLogin([NotNull] string serverAddress)
        {
            // Any exception from the identity lookup, address parsing or the API call becomes
            // null, so failure falls back to the login window.
            try
            {
                WindowsIdentity id = WindowsIdentity.GetCurrent();
                if (id == null)
                    return null;

                string userName = id.Name;
                string fullName = LocalMachineHelper.GetCurrentUserFullName();
                string server = Common.Helper.GetServerFromAddress(serverAddress);
                int port = Common.Helper.GetPortFromAddress(serverAddress);

                EvroNoApi api = new EvroNoApi(server, port);
                Result<Session> result = api.AutomaticLogIn(userName, fullName);

                // A null ReturnValue is treated like a failed login by PerformAutomaticLogin.
                return result.ReturnValue;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void StartupClient([NotNull] string serverAddress, Guid sessionId, Guid userId)
        {
            // No transport security; message size, buffer size and array quota are all raised to
            // the same maximum so large replies are not rejected by the binding's default limits.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None)
                                        {
                                            MaxReceivedMessageSize = EvroNo.Common.Constants.MaximumBufferSize,
                                            MaxBufferSize = EvroNo.Common.Constants.MaximumBufferSize,
                                            ReaderQuotas = { MaxArrayLength = EvroNo.Common.Constants.MaximumBufferSize }
                                        };

            string server = Common.Helper.GetServerFromAddress(serverAddress);
            int port = Common.Helper.GetPortFromAddress(serverAddress);

            // Replace default API binding with new values
            Kernel.Unbind<IApi>();
            // Unbinding first keeps a single IApi binding, since Ninject fails to resolve a
            // service with several matching bindings; the constructor arguments are matched by
            // parameter name.
            Kernel.Bind<IApi>()
                .To<EvroNoApi>()
                .InSingletonScope()
                .WithConstructorArgument("server", server)
                .WithConstructorArgument("port", port)
                .WithConstructorArgument("binding", binding);

            IWindowService _windowService = Kernel.Get<IWindowService>();
            IApplicationData _applicationData = Kernel.Get<IApplicationData>();
            IApi _api = Kernel.Get<IApi>();
            _applicationData.SessionId = sessionId;
            _applicationData.Server = serverAddress;
            _applicationData.User = new User { UserId = userId };
            // Loads every data set through the newly bound singleton API, after the session,
            // server and user are stored.
            _applicationData.RefreshDataSets(DataSets.All, _api);

            ILocalData _localData = Kernel.Get<ILocalData>();
            string homePath = _localData.WorkingFolder;
            if (!Directory.Exists(homePath))
                Directory.CreateDirectory(homePath);

            MainWindow mainWindow = Kernel.Get<MainWindow>();
            // The resolved window is registered as a constant named "MainWindow" so later IWindow
            // lookups by that name receive this instance.
            Kernel.Bind<IWindow>().ToConstant(mainWindow).InSingletonScope().Named("MainWindow");

            _windowService.ShowWindow(mainWindow, Kernel.Get<MainViewModel>());
            // The nag dialog is opened after the main window has been shown.
            _windowService.ShowDialog(new NagWindow(), new NagViewModel());
        }

        public static bool IsDesignTime
        {
            // A fresh DependencyObject is only a target for reading the designer-mode attached
            // property.
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
