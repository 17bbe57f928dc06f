/*
 * Registers the client's Ninject bindings. Application data and local data are singletons, so
 * every consumer shares one instance. The window service, file manager and folder monitor get a
 * new instance per request.
 */
using EvroNo.Client.General;
using EvroNo.Client.Interfaces;
using EvroNo.Client.Services;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using Ninject.Modules;

namespace EvroNo.Client.Modules
{
    public class DefaultModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IApplicationData>().To<ApplicationData>().InSingletonScope();
            Bind<ILocalData>().To<LocalData>().InSingletonScope();
            Bind<IWindowService>().To<WindowService>();
            Bind<IFileManager>().To<DesktopFileManager>();
            Bind<IFolderMonitor>().To<FolderMonitor>();
        }
    }
}
