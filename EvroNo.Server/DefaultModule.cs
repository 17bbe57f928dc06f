/*
 * Registers the server's Ninject bindings, picking the data store from the "Database" app setting
 * and binding index, file, memory-storage and logging services.
 */
using System.Configuration;
using Ninject.Modules;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Interfaces;
using EvroNo.Server.Api;

namespace EvroNo.Server
{
    public class DefaultModule : NinjectModule
    {
        public override void Load()
        {
            var value = ConfigurationManager.AppSettings["Database"];

            // Only the exact value "SqlServer" selects SQL Server; a missing, empty or differently
            // cased setting falls back to SQL Server CE.
            if (!string.IsNullOrEmpty(value) && value == "SqlServer")
            {
                Bind<IDataStore>().To<EvroNo.Data.EF.SqlServer.DataStore>();
            }
            else
            {
                Bind<IDataStore>().To<EvroNo.Data.EF.SqlServerCe.DataStore>();
            }
            Bind<IIndexManager>().To<LuceneIndexManager>();
            // Singleton scope makes every resolution share one instance, as with the logger below;
            // the other bindings use Ninject's default transient scope.
            Bind<IServerMemoryStorage>().To<ServerMemoryStorage>().InSingletonScope();
            Bind<IFileManager>().To<DesktopFileManager>();
            Bind<ILogger>().To<Logger>().InSingletonScope();
        }
    }
}
