// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the client side. Find sends one
// probe to the group out of the loopback interface and collects the hosts' answers for the
// criteria's Duration. Each Find opens and closes its own socket, so Dispose has nothing left to
// release.
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// Finds service endpoints on this machine by probing.
    /// </summary>
    public class DiscoveryClient : IDisposable
    {
        /// <summary>
        /// Creates a client that probes through the given endpoint.
        /// </summary>
        public DiscoveryClient(UdpDiscoveryEndpoint discoveryEndpoint)
        {
            if (discoveryEndpoint == null)
            {
                throw new ArgumentNullException(nameof(discoveryEndpoint));
            }
        }

        /// <summary>
        /// Probes for the criteria's contract and returns every address answered within its Duration.
        /// </summary>
        public FindResponse Find(FindCriteria criteria)
        {
            var response = new FindResponse();
            var found = new HashSet<string>();
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                DiscoveryProtocol.SendOnLoopbackOnly(client);
                var probe = DiscoveryProtocol.Write(DiscoveryProtocol.ProbeHeader, criteria.ContractNames);
                var watch = Stopwatch.StartNew();
                client.Send(probe, probe.Length, new IPEndPoint(DiscoveryProtocol.GroupAddress, DiscoveryProtocol.Port));

                while (true)
                {
                    var left = criteria.Duration - watch.Elapsed;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    var microseconds = (int)Math.Min(left.Ticks / 10 + 1, int.MaxValue);
                    if (!client.Client.Poll(microseconds, SelectMode.SelectRead))
                    {
                        continue;
                    }
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] reply;
                    try
                    {
                        reply = client.Receive(ref remote);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    var addresses = DiscoveryProtocol.Read(reply, DiscoveryProtocol.MatchesHeader);
                    if (addresses == null)
                    {
                        continue;
                    }
                    foreach (var address in addresses)
                    {
                        Uri uri;
                        if (found.Add(address) && Uri.TryCreate(address, UriKind.Absolute, out uri))
                        {
                            response.Endpoints.Add(new EndpointDiscoveryMetadata(new EndpointAddress(uri)));
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Ends the client.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
