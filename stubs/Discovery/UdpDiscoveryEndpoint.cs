// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the endpoint discovery traffic goes
// through (UDP multicast on this machine). It is not a ServiceEndpoint: a host takes it through
// the AddServiceEndpoint extension method, a DiscoveryClient probes through it.
namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// The UDP endpoint hosts are probed on and clients probe through.
    /// </summary>
    public class UdpDiscoveryEndpoint
    {
    }
}
