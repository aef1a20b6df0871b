// Stands in for the Pyxis G3 hub (a device): the console program that takes the hub's place on
// this machine. Start: mono bin/PyxisHub.exe [port] (default 9670); it listens on 127.0.0.1 only.
using System;
using System.Threading;

namespace PyxisHub
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 9670;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: PyxisHub.exe [port]");
                return 1;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };

            using (var server = new HubServer(port, Console.Out))
            {
                server.Start();
                Console.WriteLine("Pyxis G3 hub stand-in listening on 127.0.0.1:{0} (Ctrl+C stops it)", port);
                stop.WaitOne();
            }

            return 0;
        }
    }
}
