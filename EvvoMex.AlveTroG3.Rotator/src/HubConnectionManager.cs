/*
 * Tracks which client IDs are using a shared HubController and opens or closes the hub to match.
 * ConnectClient opens the hub before it records a new ID, and DisconnectClient drops an ID and
 * closes the hub once the list is empty. SetHubConnectionEndpoint swaps the communications channel
 * and keeps the hub's open state tied to whether any client remains. The client list is the only
 * state, and IsClientConnected and ConnectedClientCount both read it.
 */
using System;
using System.Collections.Generic;
using Jalrobex.PyxisG3;

namespace EvvoMex.AlveTroG3
{
    /// <summary>
    /// Callers holding this interface can see client membership and counts but not the list itself.
    /// </summary>
    internal interface IConnectionManager
    {
        void ConnectClient(Guid clientId);

        void DisconnectClient(Guid clientId);

        Guid GetNewClientId();

        bool IsClientConnected(Guid clientId);
        int ConnectedClientCount { get; }

        void SetHubConnectionEndpoint(string connectionString);

        void SetLedBrightness(int value);

        HubController HubController { get; }
    }

    internal class HubConnectionManager : IConnectionManager
    {
        private readonly HubController hub;

        /// <summary>
        /// Holds each connected ID once because ConnectClient skips duplicates, so Count equals the
        /// number of distinct clients.
        /// </summary>
        private readonly List<Guid> clients = new List<Guid>();

        public HubConnectionManager(HubController hub)
        {
            this.hub = hub;
        }

        public HubController HubController => hub;

        public ICollection<Guid> ConnectedClients => clients;

        internal int LedBrightness
        {
            get => hub.HubConfiguration.LedBrightness;
            set => hub.SetLedBrightness(value);
        }

        public void SetHubConnectionEndpoint(string connectionString)
        {
            // The hub is closed before its channel is replaced. It is reopened only if clients are
            // still registered; with none, it stays closed until the next ConnectClient.
            hub.Close();
            var channel = CommunicationsChannelFactory.FromConnectionString(connectionString);
            hub.SetCommunicationsChannel(channel);
            if (ConnectedClientCount > 0)
            {
                hub.Open();
            }
        }

        public void SetLedBrightness(int value)
        {
            hub.SetLedBrightness(value);
        }

        public void ConnectClient(Guid clientId)
        {
            // Opening comes first. If Open throws, the exception propagates and the ID is never
            // added, so the client is not reported as connected.
            if (!hub.IsOpen)
            {
                try
                {
                    hub.Open();
                }
                catch
                {
                    throw;
                }
            }

            if (!clients.Contains(clientId))
            {
                clients.Add(clientId);
            }
        }

        public void DisconnectClient(Guid clientId)
        {
            if (clients.Contains(clientId))
            {
                clients.Remove(clientId);
            }

            // Closes the hub when the last client leaves. This check also runs for an ID that was
            // not in the list, so with an empty list, disconnecting an unknown ID still closes an
            // open hub.
            if (hub.IsOpen && (clients.Count == 0))
            {
                hub.Close();
            }
        }

        public Guid GetNewClientId()
        {
            return Guid.NewGuid();
        }

        public bool IsClientConnected(Guid clientId)
        {
            return clients.Contains(clientId);
        }

        public int ConnectedClientCount => clients.Count;
    }
}
