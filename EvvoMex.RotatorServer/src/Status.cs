/*
 * Measures the seconds since the object was created or last reset, using a stopwatch started in
 * the constructor.
 */
using System.Diagnostics;

namespace EvvoMex.RotatorServer
{
    class Status
    {
        Stopwatch stopwatch;

        internal Status()
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        internal void Reset()
        {
            stopwatch.Restart();
        }

        internal double TimeFromLastCommand
        {
            get
            {
                // Fractional seconds, so 1500 ms reads as 1.5.
                return stopwatch.Elapsed.TotalSeconds;
            }
        }
    }

}
