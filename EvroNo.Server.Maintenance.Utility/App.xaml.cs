/*
 * Builds one shared Ninject kernel before any App instance exists, then, at startup, points the
 * "DataDirectory" domain data at the product's database folder and loads the server's
 * configuration into static fields. On success the main window is shown through the window service
 * with a view model from the kernel. On failure a message is shown and the application shuts down,
 * with DbFactory left null so startup stops before the main window opens.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Windows;
using EvroNo.Common;
using EvroNo.Server.Maintenance.Utility.Interfaces;
using EvroNo.Server.Maintenance.Utility.Modules;
using EvroNo.Server.Maintenance.Utility.ViewModels;
using EvroNo.Server.Maintenance.Utility.Windows;
using Ninject;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;

namespace EvroNo.Server.Maintenance.Utility
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Global variables

        public static readonly IKernel Kernel;

        #endregion

        #region Globally accessible data

        // Database
        public static string Database;

        #endregion

        #region Methods

        #region Constructors

        static App()
        {
            // Built once, before any App instance exists, so every caller of App.Kernel shares one
            // kernel.
            Kernel = new StandardKernel(new DefaultModule());
        }

        public App()
        {
            // Set the default theme
            StyleManager.ApplicationTheme = new Office_BlueTheme();
        }

        #endregion

        #region Event Handlers

        protected override void OnStartup(StartupEventArgs e)
        {
            // The base folder
            string baseFolder = Path.Combine(Helper.GetProductFolder(), Common.Constants.DatabaseFolder);

            // Save the base folder
            AppDomain.CurrentDomain.SetData("DataDirectory", baseFolder);

            // Load the server configuration; without it the application is shutting down
            LoadServerConfiguration();
            // LoadServerConfiguration sets DbFactory only on success; Shutdown does not end this
            // method at once, so without this check the main window would still open after a
            // failure.
            if (DbFactory == null)
                return;

            // Get the window service
            IWindowService windowService = Kernel.Get<IWindowService>();

            // Show the main window
            windowService.ShowWindow(new MainWindow(), Kernel.Get<MainViewModel>());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads the configuration
        /// </summary>
        private static void LoadServerConfiguration()
        {
            try
            {
                // Get the path where the app is running
                string location = Assembly.GetExecutingAssembly().Location;

                if (location == null || string.IsNullOrWhiteSpace(location))
                {
                    // These bare exceptions only route control to the catch below, which shows
                    // ex.Message to the user.
                    throw new Exception();
                }


                // This swaps the utility's own config for the server executable's, for example
                // "EvroNo.Server.Maintenance.Utility.exe" becomes "EvroNo.Server.exe"; every
                // occurrence in the path is removed.
                location = location.Replace(@"Maintenance.Utility.", "");

                // Open up the computer's configuration
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(location);

                var databaseSetting = configuration.AppSettings.Settings["database"];

                if (databaseSetting == null || string.IsNullOrWhiteSpace(databaseSetting.Value))
                {
                    throw new Exception();
                }

                // Database is assigned before the connection string check, so it can hold a value
                // even when loading later fails.
                Database = databaseSetting.Value;

                // The same "database" value names the connection string entry to use.
                var connectionString = configuration.ConnectionStrings.ConnectionStrings[databaseSetting.Value];

                if (connectionString == null)
                {
                    throw new Exception();
                }

                // An unregistered provider name throws here and ends in the catch, leaving
                // DbFactory null.
                DbFactory = DbProviderFactories.GetFactory(connectionString.ProviderName);
                ConnectionString = connectionString.ConnectionString;
            }
            catch (Exception ex)
            {
                var windowService = Kernel.Get<IWindowService>();
                windowService.ShowMessage("Failed to load Server configuration: " + ex.Message, string.Format("{0} Maintenance Utility", Common.Constants.ProductName));
                Application.Current.Shutdown();
            }
        }

        #endregion

        #endregion


        #region Globals to move

        /// <summary>
        /// Set only by LoadServerConfiguration; null means the configuration did not load.
        /// </summary>
        public static DbProviderFactory DbFactory;
        public static string ConnectionString;
        public static Guid UserId;

        #endregion
    }
}
