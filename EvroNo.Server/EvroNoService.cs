/*
 * Runs the server as a Windows service. OnStart returns at once, and a separate thread resolves
 * the API object from Program.Kernel, starts it, then opens a WCF net.tcp host for ApiService that
 * clients can find over UDP discovery. If startup fails, the error is logged and the service stops
 * itself. OnStop shuts the API down and closes the host. The _evroNoApi and _host fields are set
 * on the startup thread and read later by OnStop.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.ServiceProcess;
using System.Threading;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Server.Api;
using EvroNo.Server.Services;
using EvroNo.Service;
using Ninject;

namespace EvroNo.Server
{
    public class EvroNoService : ServiceBase
    {
        private readonly ILogger _logger;
        private ServiceHost _host;
        private EvroNoApi _evroNoApi;
        private readonly IServerMemoryStorage _serverMemoryStorage; 
        private IContainer components;


        public EvroNoService(ILogger logger, IServerMemoryStorage serverMemoryStorage)
        {
            InitializeComponent();
            _logger = logger;
            _serverMemoryStorage = serverMemoryStorage;
        }
        
        protected override void OnStart(string[] args)
        {
            // The service itself is passed as the thread argument, so StartupProcess can call Stop
            // on it if startup throws.
            var startupThread = new Thread(StartupProcess);
            startupThread.Start(this);
        }

        private void StartupProcess(object parameter)
        {
            var serviceBase = (ServiceBase) parameter;
           
            try
            {
                _logger.Log("{0} Server starting...", Constants.ProductName); //Starting message, important to remain here as first entry in the log!!

                // Program.Kernel is a static field that is built before Main runs, so it is ready
                // by the time OnStart fires.
                _evroNoApi = Program.Kernel.Get<EvroNoApi>();
                _evroNoApi.Startup();

                //Start the service
                var port = Constants.DefaultPort;
                // int.TryParse sets port to 0 when parsing fails, so the default is restored. For
                // example, a missing setting or "abc" gives DefaultPort, while "9000" gives 9000.
                if (System.Configuration.ConfigurationManager.AppSettings["ServicePort"] != null)
                    if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["ServicePort"], out port))
                        port = Constants.DefaultPort;
                _logger.Log("Starting service host...");
                _host = new ServiceHost(typeof(ApiService), new Uri(String.Format("net.tcp://localhost:{0}/EvroNo/Api", port)));
                // One size limit is used for the message size, the buffer size and the array
                // quota, so no single smaller limit rejects a large payload. In buffered transfer,
                // MaxBufferSize must match MaxReceivedMessageSize.
                var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = Constants.MaximumBufferSize, MaxBufferSize = Constants.MaximumBufferSize, ReaderQuotas = { MaxArrayLength = Constants.MaximumBufferSize } };
                // An empty relative address puts the API endpoint at the base address itself.
                _host.AddServiceEndpoint(typeof(IApiService), binding, String.Empty);

                // The behavior sends online and offline announcements through the UDP announcement
                // endpoint. The UDP discovery endpoint answers client probes, so clients can find
                // the service without knowing its port.
                var discoveryBehavior = new ServiceDiscoveryBehavior();
                _host.Description.Behaviors.Add(discoveryBehavior);
                discoveryBehavior.AnnouncementEndpoints.Add(new UdpAnnouncementEndpoint());
                _host.AddServiceEndpoint(new UdpDiscoveryEndpoint()); 

                //Start the service host
                _host.Open();
                _logger.Log("{0} Server has been started.", LogLevels.Internal, Constants.ProductName); //Started message, important to remain here as last entry in the log!!
            }
            catch (Exception exp)
            {
                // Only the exception message is logged, not the stack trace.
                _logger.Log("Server Exception: {0}", LogLevels.Error, exp.Message);   
                //Shutdown on fatal start exception
                if(serviceBase.CanStop)
                    serviceBase.Stop();
            }
        }

        protected override void OnStop()
        { 
            try
            {
                _logger.Log("{0} Server stopping...", Constants.ProductName); //Stopping message, important to remain here as first entry in the log!!

                _evroNoApi.Shutdown(); 

                //Stop service host
                _logger.Log("Stopping service host...");
                // Close is called only on an opened host. A host that was never created, never
                // opened or is faulted is left alone.
                if (_host != null && _host.State == CommunicationState.Opened)
                    _host.Close();

                _logger.Log("{0} Server has been stopped", LogLevels.Warning, Constants.ProductName); //Stopped message, important to remain here as last entry in the log!!

            }
            catch (Exception exp)
            {
                _logger.Log("Unexpected Server Exception: " + exp.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With AutoLog off, ServiceBase writes no start or stop entries to the event log, so those
        /// messages come only from _logger.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoLog = false;
            this.ServiceName = "Service1";
        }
    }
}
