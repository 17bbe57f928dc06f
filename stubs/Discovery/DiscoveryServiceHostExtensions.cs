// Stand-in for WCF Discovery (System.ServiceModel.Discovery): lets a service host take a
// UdpDiscoveryEndpoint. The host keeps it among its extensions, where ServiceDiscoveryBehavior
// looks for it when the host opens.
namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// Adds discovery endpoints to service hosts.
    /// </summary>
    public static class DiscoveryServiceHostExtensions
    {
        /// <summary>
        /// Makes the host answer probes on the given endpoint once it opens (with a
        /// ServiceDiscoveryBehavior among its behaviors).
        /// </summary>
        public static void AddServiceEndpoint(this ServiceHostBase host, UdpDiscoveryEndpoint endpoint)
        {
            host.Extensions.Add(new UdpDiscoveryEndpointExtension(endpoint));
        }
    }

    /// <summary>
    /// A UdpDiscoveryEndpoint added to a host.
    /// </summary>
    internal sealed class UdpDiscoveryEndpointExtension : IExtension<ServiceHostBase>
    {
        /// <summary>
        /// Holds the endpoint.
        /// </summary>
        internal UdpDiscoveryEndpointExtension(UdpDiscoveryEndpoint endpoint)
        {
            Endpoint = endpoint;
        }

        /// <summary>
        /// The endpoint added.
        /// </summary>
        internal UdpDiscoveryEndpoint Endpoint { get; }

        /// <summary>
        /// Nothing to do when added.
        /// </summary>
        public void Attach(ServiceHostBase owner)
        {
        }

        /// <summary>
        /// Nothing to do when removed.
        /// </summary>
        public void Detach(ServiceHostBase owner)
        {
        }
    }
}
