using System;
using System.Threading;

namespace DriverAccessExample
{
    /// <summary>
    /// The short example of Jalrobex.DriverAccess: connects to this process's rotator instance on
    /// the rotator server, moves it, prints the position and disconnects. "setup" opens the setup
    /// dialog instead.
    /// </summary>
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var rotator = new Jalrobex.DriverAccess.Rotator(false);
            try
            {
                if (args.Length > 0 && args[0] == "setup")
                {
                    rotator.SetupDialog();
                    return 0;
                }

                float degrees = args.Length > 0 ? float.Parse(args[0]) : 10f;

                rotator.Connected = true;
                Console.WriteLine(rotator.FriendlyName + " (" + rotator.DriverInstanceID + ") connected, position " + rotator.Position);

                rotator.Move(degrees);
                while (rotator.IsMoving)
                    Thread.Sleep(250);
                Console.WriteLine("Moved " + degrees + " degrees, position " + rotator.Position);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
            finally
            {
                try { rotator.Connected = false; } catch { }
            }
        }
    }
}
