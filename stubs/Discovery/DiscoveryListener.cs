// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the server side's UDP listener. It
// joins the probe group on the loopback interface and answers each probe from this machine with
// the addresses of the host's endpoints whose contract the probe names.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// Answers probes for one opened service host until stopped.
    /// </summary>
    internal sealed class DiscoveryListener
    {
        private readonly IList<KeyValuePair<string, Uri>> _endpoints;
        private readonly UdpClient _client;
        private volatile bool _stopped;

        /// <summary>
        /// Starts listening for probes; endpoints pairs each contract name with its address.
        /// </summary>
        internal DiscoveryListener(IList<KeyValuePair<string, Uri>> endpoints)
        {
            _endpoints = endpoints;
            _client = new UdpClient(AddressFamily.InterNetwork);
            try
            {
                _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _client.Client.Bind(new IPEndPoint(IPAddress.Any, DiscoveryProtocol.Port));
                _client.JoinMulticastGroup(DiscoveryProtocol.GroupAddress, IPAddress.Loopback);
            }
            catch
            {
                _client.Close();
                throw;
            }
            var thread = new Thread(Listen) { IsBackground = true, Name = "Discovery listener" };
            thread.Start();
        }

        /// <summary>
        /// Stops answering and frees the port; safe to call more than once.
        /// </summary>
        internal void Stop()
        {
            _stopped = true;
            _client.Close();
        }

        private void Listen()
        {
            while (!_stopped)
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] probe;
                try
                {
                    probe = _client.Receive(ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }

                // Only probes from this machine get an answer, so no reply ever leaves it.
                if (!IPAddress.IsLoopback(remote.Address))
                {
                    continue;
                }
                var contracts = DiscoveryProtocol.Read(probe, DiscoveryProtocol.ProbeHeader);
                if (contracts == null)
                {
                    continue;
                }
                var addresses = _endpoints.Where(endpoint => contracts.Contains(endpoint.Key))
                                          .Select(endpoint => endpoint.Value.ToString())
                                          .Distinct()
                                          .ToList();
                if (addresses.Count == 0)
                {
                    continue;
                }
                var reply = DiscoveryProtocol.Write(DiscoveryProtocol.MatchesHeader, addresses);
                try
                {
                    _client.Send(reply, reply.Length, remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
