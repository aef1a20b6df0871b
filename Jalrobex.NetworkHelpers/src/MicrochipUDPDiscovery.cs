using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Jalrobex.NetworkHelpers
{
    public static class MicrochipUDPDiscovery
    {
        #region Data Structures

        /// <summary>
        /// Passed as the async state of every receive; EndReceive overwrites EP with each sender's
        /// address.
        /// </summary>
        private struct UdpState
        {
            public IPEndPoint EP;
            public UdpClient UDPClient;
        }

        #endregion

        #region Static Data

        /// <summary>
        /// Shared by all sends and receives; its EP starts as the limited broadcast target that the
        /// Mono path sends to.
        /// </summary>
        private static UdpState GlobalUDP;

        static MicrochipUDPDiscovery()
        {
            GlobalUDP.UDPClient = new UdpClient();
            GlobalUDP.EP = new IPEndPoint(IPAddress.Parse("255.255.255.255"), 30303);
            var LocalEP = new IPEndPoint(IPAddress.Any, 30303);
            // Binding to port 30303 on every local address is what lets replies sent to that port
            // reach ReceiveCallback.
            GlobalUDP.UDPClient.Client.Bind(LocalEP);
            GlobalUDP.UDPClient.EnableBroadcast = true;
            GlobalUDP.UDPClient.MulticastLoopback = false;
            // Starts the receive loop; each callback posts the next receive itself.
            GlobalUDP.UDPClient.BeginReceive(new System.AsyncCallback(ReceiveCallback), GlobalUDP);
        }


        #endregion

        #region Methods

        private static IPAddress GetBroadcastAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] IPAddressBytes = address.GetAddressBytes();
            byte[] SubnetMaskBytes = subnetMask.GetAddressBytes();

            // A 4-byte IPv4 mask paired with a 16-byte IPv6 address is rejected here.
            if (IPAddressBytes.Length != SubnetMaskBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] BroadcastAddress = new byte[IPAddressBytes.Length];
            for (int i = 0; i < BroadcastAddress.Length; i++)
            {
                BroadcastAddress[i] = (byte)(IPAddressBytes[i] | (SubnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(BroadcastAddress);
        }

        delegate void AsyncCallback(IAsyncResult ar);

        private static void SendDiscoveryMessage()
        {
            // Mono gets one limited broadcast; other runtimes get one send per interface address.
            if (RandomFunctions.IsRunningOnMono())
                SendDiscoveryMessageMono();
            else
                SendDiscoveryMessageWindows();
        }

        private static void SendDiscoveryMessageWindows()
        {
            var NetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            // Send Broadcast as appropriate for Ethernet cards
            foreach (NetworkInterface Adapter in NetworkInterfaces)
            {
                if (Adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPInterfaceProperties adapterProperties = Adapter.GetIPProperties();
                    if (adapterProperties != null)
                    {
                        UnicastIPAddressInformationCollection uniCast = adapterProperties.UnicastAddresses;
                        if (uniCast.Count > 0)
                        {
                            foreach (UnicastIPAddressInformation uni in uniCast)
                            {
                                // An all-zero mask is skipped because every byte of the result
                                // would become 255.
                                var KNOWN_ADDRESS = IPAddress.Parse("0.0.0.0");
                                if (uni.IPv4Mask != null)
                                {
                                    if (!uni.IPv4Mask.Equals(KNOWN_ADDRESS))
                                    {
                                        IPAddress broadcastAddress = GetBroadcastAddress(uni.Address, uni.IPv4Mask);
                                        var SendBytes = Encoding.ASCII.GetBytes(DiscoveryMessage);
                                        // One datagram per qualifying address, so an interface
                                        // with several IPv4 addresses sends several.
                                        GlobalUDP.UDPClient.Send(SendBytes, SendBytes.Length,
                                            new IPEndPoint(broadcastAddress, 30303));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        static void SendDiscoveryMessageMono()
        {
            var SendBytes = Encoding.ASCII.GetBytes(DiscoveryMessage);
            GlobalUDP.UDPClient.Send(SendBytes, SendBytes.Length, GlobalUDP.EP);
        }

        /// <summary>
        /// Text a reply must contain to be recorded; set by Search.
        /// </summary>
        static string hostName = string.Empty;

        private const string DiscoveryMessage = "Discovery: Who is out there?";

        /// <summary>
        /// Locked on itself because the receive callback adds entries while Search clears and
        /// DetectedIPs copies.
        /// </summary>
        private static readonly List<IPAddress> detectedIPs = new List<IPAddress>();

        /// <summary>
        /// A copy of the addresses found so far, taken under the lock that the receive callback
        /// also takes, so replies arriving later do not change a list the caller holds.
        /// </summary>
        public static List<IPAddress> DetectedIPs { get { lock (detectedIPs) return new List<IPAddress>(detectedIPs); } }

        /// <summary>
        /// Returns as soon as the message is sent; replies arrive later through ReceiveCallback, so
        /// DetectedIPs must be read after waiting. Clearing first drops results from an earlier
        /// search.
        /// </summary>
        public static void Search(string HostName)
        {
            try
            {
                hostName = HostName;
                lock (detectedIPs) detectedIPs.Clear();
                SendDiscoveryMessage();
            }
            catch (Exception ex)
            {
                // Any send failure is rethrown with the inner exception's text appended.
                throw new Exception("Unable to transmit discovery message.  Check network connectivity and ensure that no other instances of this program are running." +
                    Environment.NewLine + ex);
            }
        }

        private static void AddDiscoveryEntry(IPAddress address)
        {
            // There is no duplicate check, so a device that answers twice is listed twice.
            lock (detectedIPs) detectedIPs.Add(address);
        }

        private static void ReceiveCallback(IAsyncResult ar)
        {
            // Unboxing copies the struct, so the EP that EndReceive fills belongs to this callback
            // alone.
            UdpState s = (UdpState)ar.AsyncState;
            byte[] receiveBytes;
            try { receiveBytes = s.UDPClient.EndReceive(ar, ref s.EP); }
            catch (SocketException)
            {
                // A receive error, such as a reset reported for an earlier send, drops only this
                // datagram; receiving goes on.
                s.UDPClient.BeginReceive(new System.AsyncCallback(ReceiveCallback), s);
                return;
            }
            var received = Encoding.ASCII.GetString(receiveBytes);
            // The next receive is posted before this datagram is examined, so listening continues
            // whatever the match does.
            s.UDPClient.BeginReceive(new System.AsyncCallback(ReceiveCallback), s);

            // Equality with the message drops this program's own broadcast if it comes back; a
            // reply must also contain the searched host name.
            if (received.Contains(hostName) && (received != DiscoveryMessage))
            {
                AddDiscoveryEntry(s.EP.Address);
            }
        }
        #endregion
    }
}
