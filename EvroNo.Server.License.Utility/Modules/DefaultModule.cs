/*
 * Holds the Ninject bindings for the application's kernel, mapping each service interface to its
 * concrete class.
 */
using Ninject.Modules;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Server.License.Utility.Interfaces;
using EvroNo.Server.License.Utility.Services;
using EvroNo.Server.Api;

namespace EvroNo.Server.License.Utility.Modules
{
    public class DefaultModule : NinjectModule
    {
        #region Public Methods

        public override void Load()
        {
            // No scope is set on these bindings, so Ninject's default transient scope gives every
            // Get a new instance.
            Bind<IApi>().To<EvroNoApi>();

            Bind<IWindowService>().To<WindowService>();
            Bind<IFileManager>().To<DesktopFileManager>();
            Bind<ILogger>().To<Logger>();
        }

        #endregion
    }
}
