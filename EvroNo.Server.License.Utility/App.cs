/*
 * Starts the licence utility: the constructor applies the Telerik theme, then startup resolves the
 * window service and a MainViewModel from one shared kernel and shows the main window without
 * blocking.
 */
using System.Windows;
using Ninject;
using EvroNo.Server.License.Utility.Interfaces;
using EvroNo.Server.License.Utility.Modules;
using EvroNo.Server.License.Utility.ViewModels;
using EvroNo.Server.License.Utility.Windows;
using Telerik.Windows.Controls;

namespace EvroNo.Server.License.Utility
{
    public partial class App : Application
    {
        /// <summary>
        /// Static so any code can resolve services. MainViewModel has no binding in DefaultModule,
        /// so Ninject builds it directly, filling in its bound IFileManager and ILogger.
        /// </summary>
        public static readonly IKernel Kernel = new StandardKernel(new DefaultModule());

        public App()
        {
            // use telerik's office blue theme by default
            StyleManager.ApplicationTheme = new Office_BlueTheme();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var windowService = Kernel.Get<IWindowService>();

            // display the main window
            windowService.ShowWindow(new MainWindow(), Kernel.Get<MainViewModel>());
        }
    }
}
