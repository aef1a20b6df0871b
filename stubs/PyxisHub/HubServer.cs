// Stands in for the Pyxis G3 hub (a device): serves the G3 hub protocol of 013 Jalrobex.PyxisG3 over TCP
// on 127.0.0.1, one shared hub with rotator R1, to any number of connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PyxisHub
{
    public class HubServer : IDisposable
    {
        readonly TcpListener listener;
        readonly SimulatedHub hub = new SimulatedHub();
        readonly TextWriter log;
        readonly List<TcpClient> connections = new List<TcpClient>();

        public HubServer(int port, TextWriter log)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.log = log;
        }

        /// <summary>
        /// Connections open now.
        /// </summary>
        public int ConnectionCount
        {
            get { lock (connections) return connections.Count; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (connections) connections.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            var frame = new StringBuilder();
            var buffer = new byte[1024];
            try
            {
                var stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    foreach (var c in Encoding.ASCII.GetString(buffer, 0, count))
                    {
                        if (c == '<')
                            frame.Clear();
                        frame.Append(c);
                        if (c != '>' || frame[0] != '<')
                            continue;

                        var command = frame.ToString();
                        frame.Clear();
                        var reply = hub.Answer(command.Substring(1, command.Length - 2));
                        log.WriteLine("{0} -> {1}", command, reply == null ? "(no reply)" : reply.Split('\n')[0]);
                        if (reply == null)
                            continue;
                        var bytes = Encoding.ASCII.GetBytes(reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (connections) connections.Remove(client);
                client.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (var client in connections)
                    client.Close();
            }
        }
    }
}
