/*
 * Entry point. It points DataDirectory at the database folder under the product folder, which is
 * what |DataDirectory| in connection strings resolves to. It then resolves the service from a
 * Ninject kernel built with DefaultModule and runs it.
 */
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using EvroNo.Common;
using Ninject;

namespace EvroNo.Server
{
    public static class Program
    {
        public static readonly IKernel Kernel = new StandardKernel(new DefaultModule());

        static void Main()
        {
	        var dbFolder = Path.Combine(Helper.GetProductFolder(), Constants.DatabaseFolder);
            System.AppDomain.CurrentDomain.SetData("DataDirectory", dbFolder);

            ServiceBase[] ServicesToRun = new ServiceBase[] 
            { 
                Kernel.Get<EvroNoService>() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
