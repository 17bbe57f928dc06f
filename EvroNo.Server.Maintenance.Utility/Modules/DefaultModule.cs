/*
 * Ninject bindings that map the window service, file manager and logger interfaces to
 * WindowService, DesktopFileManager and Logger.
 */
namespace EvroNo.Server.Maintenance.Utility.Modules
{
	using EvroNo.Common;
	using EvroNo.Common.Interfaces;
	using Ninject.Modules;
	using EvroNo.Server.Maintenance.Utility.Interfaces;
	using EvroNo.Server.Maintenance.Utility.Services;

	public class DefaultModule : NinjectModule
	{
		public override void Load()
		{
			this.Bind<IWindowService>().To<WindowService>();
			this.Bind<IFileManager>().To<DesktopFileManager>();
			this.Bind<ILogger>().To<Logger>();
		}
	}
}
