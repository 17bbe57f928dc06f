// Stand-in for WCF Discovery (System.ServiceModel.Discovery): one endpoint a Find got back.
namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// An endpoint found by a probe.
    /// </summary>
    public class EndpointDiscoveryMetadata
    {
        /// <summary>
        /// Holds the endpoint's address.
        /// </summary>
        internal EndpointDiscoveryMetadata(EndpointAddress address)
        {
            Address = address;
        }

        /// <summary>
        /// The endpoint's address, as the service host gave it.
        /// </summary>
        public EndpointAddress Address { get; }
    }
}
