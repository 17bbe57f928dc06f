// Stand-in for WCF Discovery (System.ServiceModel.Discovery): the messages and sockets shared by
// the server side (ServiceDiscoveryBehavior) and the client side (DiscoveryClient). Plain text
// over UDP multicast, sent out of the loopback interface only, so it never leaves this machine.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Description;
using System.Text;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// The group, port and text messages of the stand-in's discovery traffic.
    /// </summary>
    internal static class DiscoveryProtocol
    {
        /// <summary>
        /// The multicast group probes are sent to (the one WS-Discovery uses).
        /// </summary>
        internal static readonly IPAddress GroupAddress = IPAddress.Parse("239.255.255.250");

        /// <summary>
        /// The port probes are sent to (the one WS-Discovery uses).
        /// </summary>
        internal const int Port = 3702;

        /// <summary>
        /// First line of a probe; the lines after it are the contract names looked for.
        /// </summary>
        internal const string ProbeHeader = "ServiceModel.Discovery.StandIn Probe";

        /// <summary>
        /// First line of a reply; the lines after it are the matching endpoint addresses.
        /// </summary>
        internal const string MatchesHeader = "ServiceModel.Discovery.StandIn Matches";

        /// <summary>
        /// The name a contract is matched by: "{namespace}name".
        /// </summary>
        internal static string ContractName(ContractDescription contract)
        {
            return "{" + contract.Namespace + "}" + contract.Name;
        }

        /// <summary>
        /// A message: the header, then one value a line.
        /// </summary>
        internal static byte[] Write(string header, IEnumerable<string> values)
        {
            var text = new StringBuilder(header);
            foreach (var value in values)
            {
                text.Append('\n').Append(value);
            }
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        /// <summary>
        /// The values of a message with the given header, or null when it is something else.
        /// </summary>
        internal static List<string> Read(byte[] message, string header)
        {
            var lines = Encoding.UTF8.GetString(message).Split('\n');
            if (lines[0] != header)
            {
                return null;
            }
            var values = new List<string>();
            for (var i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    values.Add(lines[i]);
                }
            }
            return values;
        }

        /// <summary>
        /// Makes a socket's multicast go out of the loopback interface only, and come back to it.
        /// </summary>
        internal static void SendOnLoopbackOnly(UdpClient client)
        {
            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
            client.MulticastLoopback = true;
        }
    }
}
