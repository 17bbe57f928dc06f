// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the service behavior that makes a
// host discoverable. When the host opens with a UdpDiscoveryEndpoint added, it starts answering
// probes with the host's endpoint addresses, and stops when the host closes or faults.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// Makes the service host it is added to answer discovery probes.
    /// </summary>
    public class ServiceDiscoveryBehavior : IServiceBehavior
    {
        /// <summary>
        /// Creates the behavior with no announcement endpoints.
        /// </summary>
        public ServiceDiscoveryBehavior()
        {
            AnnouncementEndpoints = new Collection<UdpAnnouncementEndpoint>();
        }

        /// <summary>
        /// Where the host would announce itself. Kept only: nothing on this side listens for
        /// announcements, clients find the host by probing.
        /// </summary>
        public Collection<UdpAnnouncementEndpoint> AnnouncementEndpoints { get; }

        /// <summary>
        /// Nothing to check.
        /// </summary>
        void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        /// <summary>
        /// No binding parameters to add.
        /// </summary>
        void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Called as the host opens: starts answering probes if a UdpDiscoveryEndpoint was added to it.
        /// </summary>
        void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceHostBase.Extensions.Find<UdpDiscoveryEndpointExtension>() == null)
            {
                return;
            }
            var endpoints = serviceDescription.Endpoints
                .Select(endpoint => new KeyValuePair<string, Uri>(DiscoveryProtocol.ContractName(endpoint.Contract), endpoint.Address.Uri))
                .ToList();
            var listener = new DiscoveryListener(endpoints);
            serviceHostBase.Closing += (sender, e) => listener.Stop();
            serviceHostBase.Faulted += (sender, e) => listener.Stop();
        }
    }
}
