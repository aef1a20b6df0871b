using System;
using System.Collections.Generic;
using Jalrobex.Interfaces;

namespace Pyxis.DeviceManager
{
    /// <summary>
    /// Reference-counts client ids over one device: the device connects on the first
    /// ConnectClient and disconnects once the last client disconnects.
    /// </summary>
    internal class ConnectionManager : IConnectionManager
    {
        private readonly List<Guid> clients = new List<Guid>();

        public ConnectionManager(IPyxis pyxis)
        {
            Pyxis = pyxis;
        }

        public IPyxis Pyxis { get; }

        public Guid GetNewClientId()
        {
            return Guid.NewGuid();
        }

        public void ConnectClient(Guid clientId)
        {
            lock (clients)
            {
                // The device is connected before the id is recorded, so a failed connect leaves
                // the client unregistered.
                if (!Pyxis.Connected)
                {
                    Pyxis.Connected = true;
                }

                if (!clients.Contains(clientId))
                {
                    clients.Add(clientId);
                }
            }
        }

        public void DisconnectClient(Guid clientId)
        {
            lock (clients)
            {
                clients.Remove(clientId);

                if (Pyxis.Connected && clients.Count == 0)
                {
                    Pyxis.Connected = false;
                }
            }
        }

        public bool IsClientConnected(Guid clientId)
        {
            lock (clients)
            {
                return clients.Contains(clientId);
            }
        }

        public int ConnectedClientCount
        {
            get { lock (clients) { return clients.Count; } }
        }
    }
}
