// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the endpoints a Find got back.
using System.Collections.ObjectModel;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// The endpoints found.
    /// </summary>
    public class FindResponse
    {
        /// <summary>
        /// Creates an empty response.
        /// </summary>
        internal FindResponse()
        {
            Endpoints = new Collection<EndpointDiscoveryMetadata>();
        }

        /// <summary>
        /// One entry for each address found.
        /// </summary>
        public Collection<EndpointDiscoveryMetadata> Endpoints { get; }
    }
}
