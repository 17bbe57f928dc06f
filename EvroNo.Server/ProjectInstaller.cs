/*
 * Found by installer tools through RunInstaller. It registers the service as NCSERVER ("EvroNo
 * Server") running under LocalSystem. The service starts automatically after a delay, and only
 * once the RpcSs service is running.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace EvroNo.Server
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller EvroNoProcessInstaller;
        private ServiceInstaller EvroNoServiceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.EvroNoProcessInstaller = new ServiceProcessInstaller();
            this.EvroNoServiceInstaller = new ServiceInstaller();
            // 
            // EvroNoProcessInstaller
            // 
            this.EvroNoProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.EvroNoProcessInstaller.Password = null;
            this.EvroNoProcessInstaller.Username = null;
            // 
            // EvroNoServiceInstaller
            // 
            this.EvroNoServiceInstaller.DelayedAutoStart = true;
            this.EvroNoServiceInstaller.Description = "Services network client requests for document storage and retrieval .";
            this.EvroNoServiceInstaller.DisplayName = "EvroNo Server";
            this.EvroNoServiceInstaller.ServiceName = "NCSERVER";
            this.EvroNoServiceInstaller.ServicesDependedOn = new string[] {
        "RpcSs"};
            this.EvroNoServiceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
            this.EvroNoProcessInstaller,
            this.EvroNoServiceInstaller});

        }
    }
}
