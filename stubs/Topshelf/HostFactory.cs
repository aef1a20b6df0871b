// Stand-in for Topshelf's console service host: HostFactory.Run builds the service, starts it, runs until
// Ctrl+C or SIGTERM and stops it. Service recovery only means something under a service manager, so its
// settings are kept and not used here.
using System;
using System.Reflection;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        /// <summary>
        /// Runs the configured service until the console's cancel key or SIGTERM; returns 0 after a clean
        /// stop and 1 when the service could not be built or started.
        /// </summary>
        public static int Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            if (host.Control == null)
            {
                Console.WriteLine("No service was configured.");
                return 1;
            }

            var stop = new ManualResetEvent(false);
            ConsoleCancelEventHandler cancel = (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Console.CancelKeyPress += cancel;
            WatchTerminateSignal(stop);
            try
            {
                try
                {
                    host.Control.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("The service failed to start: " + ex.Message);
                    return 1;
                }
                Console.WriteLine("The service is running; press Control+C to stop it.");
                stop.WaitOne();
                host.Control.Stop();
                Console.WriteLine("The service has stopped.");
                return 0;
            }
            finally
            {
                Console.CancelKeyPress -= cancel;
            }
        }

        /// <summary>
        /// Sets the stop event on SIGINT or SIGTERM where Mono's signal support (Mono.Posix) is present; Mono
        /// raises the cancel key event only for a terminal on standard input.
        /// </summary>
        static void WatchTerminateSignal(ManualResetEvent stop)
        {
            try
            {
                Assembly posix = Assembly.Load("Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
                Type signum = posix.GetType("Mono.Unix.Native.Signum", true);
                foreach (string name in new[] { "SIGINT", "SIGTERM" })
                {
                    var signal = (WaitHandle)Activator.CreateInstance(posix.GetType("Mono.Unix.UnixSignal", true), Enum.Parse(signum, name));
                    new Thread(() => { signal.WaitOne(); stop.Set(); }) { IsBackground = true }.Start();
                }
            }
            catch
            {
                // Not on Mono: the cancel key stops the service.
            }
        }
    }

    public class HostConfigurator
    {
        internal IServiceControl Control { get; private set; }

        internal ServiceRecoveryConfigurator Recovery { get; } = new ServiceRecoveryConfigurator();

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure)
        {
            configure(Recovery);
        }

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            Control = service;
        }
    }

    public class ServiceRecoveryConfigurator
    {
        internal int RestartDelayMinutes { get; private set; }

        internal int ResetPeriodDays { get; private set; }

        public void RestartService(int delayInMinutes)
        {
            RestartDelayMinutes = delayInMinutes;
        }

        public void SetResetPeriod(int days)
        {
            ResetPeriodDays = days;
        }
    }

    internal interface IServiceControl
    {
        void Start();
        void Stop();
    }

    public class ServiceConfigurator<T> : IServiceControl where T : class
    {
        Func<T> factory;
        Action<T> started;
        Action<T> stopped;
        T service;

        public void ConstructUsing(Func<T> serviceFactory)
        {
            factory = serviceFactory;
        }

        public void WhenStarted(Action<T> start)
        {
            started = start;
        }

        public void WhenStopped(Action<T> stop)
        {
            stopped = stop;
        }

        void IServiceControl.Start()
        {
            service = factory();
            started?.Invoke(service);
        }

        void IServiceControl.Stop()
        {
            stopped?.Invoke(service);
        }
    }
}
