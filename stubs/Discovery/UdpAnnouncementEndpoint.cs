// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the endpoint a host would announce
// itself on. Nothing on this side listens for announcements, so it carries nothing.
namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// The UDP endpoint for announcements.
    /// </summary>
    public class UdpAnnouncementEndpoint
    {
    }
}
