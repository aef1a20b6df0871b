using System;
using Jalrobex.Interfaces;

namespace Pyxis.DeviceManager
{
    /// <summary>
    /// Shares one Pyxis device among the clients of an instance.
    /// </summary>
    public interface IConnectionManager
    {
        IPyxis Pyxis { get; }

        Guid GetNewClientId();

        void ConnectClient(Guid clientId);

        void DisconnectClient(Guid clientId);

        bool IsClientConnected(Guid clientId);

        int ConnectedClientCount { get; }
    }
}
