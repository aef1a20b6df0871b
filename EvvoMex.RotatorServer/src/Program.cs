/*
 * Hosts a self-hosted OWIN Web API as a Topshelf service that exposes the rotator drivers held in
 * RotatorStorage over HTTP, and also has a separate "-Config" command-line mode that only edits
 * and saves ServerSettings. Main either applies config switches and exits, or takes a named mutex
 * and hands control to Topshelf, which constructs OwinService and calls its Start and Stop. Start
 * binds the listener URLs from ServerSettings and starts the StartUp pipeline, after which
 * RotatorController handles requests. Each per-instance action rebuilds a RotatorInstance key from
 * the driver GUID and instance number in the route, looks it up in RotatorStorage.RotatorInstances
 * and forwards the call to its Rotator. Any failure is rethrown as a new exception whose message
 * is the JSON of the original.
 */
using System.Threading;
using System;
using System.Runtime.InteropServices;
using EvvoMex.DriverAccess;
using Microsoft.Owin.Hosting;
using Owin;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using EvvoMex.Utilities;
using EvvoMex.Rotator;
using EvvoMex.Device;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Topshelf;

namespace EvvoMex.RotatorServer
{
    class Program
    {
        /// <summary>
        /// Named, so every process that opens the same name shares this one mutex; it is created
        /// unowned (false), so ownership comes only from the WaitOne call in Main.
        /// </summary>
        static Mutex mutex = new Mutex(false, "{B9CBFB4D-2DDF-49DD-A3D0-78B72AF24123}");
        /// <summary>
        /// Set to true only once this process has acquired the mutex. It stays false in -Config
        /// mode and when another instance holds the mutex, so the finally block in Main never calls
        /// ReleaseMutex on a mutex this process does not own, which would throw.
        /// </summary>
        static bool mutexOwned;

        /// <summary>
        /// Returns Topshelf's exit code when the service host runs. It returns -1 for config mode,
        /// for a second instance, and after any exception, which is printed before the program
        /// waits for Enter.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                // If the RotatorServer is being called with parameters.
                if (args.Length > 0 && args[0] == "-Config")
                {
                    // Every argument, including the leading -Config itself, goes through
                    // ProcessCommandArg, whose default case skips -Config silently. Example:
                    // "-Config -Port:8080 -UseLocalHost" saves port 8080, then saves UseLocalHost
                    // = true.
                    foreach (string arg in args)
                    {
                        ProcessCommandArg(arg);
                    }

                    // Config mode never starts the host and never touches the mutex, so it does
                    // not depend on whether a server instance is running.
                    return -1;
                }

                // Only one instance of the server may talk to the devices at a time.
                mutexOwned = mutex.WaitOne(TimeSpan.Zero, true);
                // TimeSpan.Zero makes WaitOne return at once instead of blocking; a false result
                // means another process already holds the mutex.
                if (mutexOwned)
                {
                    // HostFactory.Run blocks until the Topshelf host stops, and its
                    // TopshelfExitCode is cast to the process exit code. The mutex stays held for
                    // that whole time.
                    return (int)HostFactory.Run(x =>
                    {   
                        // Service recovery settings: on failure Topshelf restarts the service
                        // after a delay of 1 minute, and resets the failure count after 1 day
                        // (RestartService takes minutes, SetResetPeriod takes days).
                        x.EnableServiceRecovery(r =>
                        {
                            r.RestartService(1);
                            r.SetResetPeriod(1);
                        });

                        // Topshelf creates the OwinService through this factory and maps the
                        // service start and stop events onto its Start and Stop methods.
                        x.Service<OwinService>(s =>
                        {
                            s.ConstructUsing(() => new OwinService());
                            s.WhenStarted(service => service.Start());
                            s.WhenStopped(service => service.Stop());
                        });
                    });
                }
                else
                {
                    // Exits with -1 without running the host, so a second copy never tries to bind
                    // the same URLs.
                    Console.WriteLine("Another instance is already running. Terminate that one before starting this one.");
                    return -1;
                }
            }
            catch (Exception ex)
            {
                // An exception from config handling or from the host is printed, and ReadLine then
                // holds the console open until Enter. Execution continues through the finally
                // block and falls through to the final return -1.
                Console.WriteLine(ex.Message);
                Console.ReadLine();
            }
            finally
            {
                // Release is wrapped in its own try so that a failure here is reported the same
                // way instead of escaping Main.
                try
                {
                    // Only the copy that took the mutex may release it.
                    if (mutexOwned)
                        mutex.ReleaseMutex();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.ReadLine();
                }
            }

            // Reached only after the catch block has handled an exception; every other path
            // returns earlier.
            return -1;
        }

        /// <summary>
        /// Applies one switch of the form name or name:value and saves ServerSettings right after
        /// each change, so earlier switches stay saved even if a later one is rejected. The match
        /// is case-sensitive, and anything after a second colon is ignored.
        /// </summary>
        static void ProcessCommandArg(string arg)
        {
            // Splitting "-Port:8080" on ':' gives ["-Port", "8080"], while a bare switch such as
            // "-Reset" gives a one-element array.
            string[] commands = arg.Split(new Char[] { ':' });
            switch (commands[0])
            {
                // Restores the defaults and saves them at once. Switches that follow in the same
                // command line then apply on top of the defaults, because arguments are processed
                // in order.
                case "-Reset":
                    ServerSettings.Reset();
                    ServerSettings.Save();
                    break;
                case "-Port":
                    if (commands.Length > 1)
                    {
                        ushort port;
                        // ushort limits the value to 0..65535. "-Port:8080" stores 8080, while
                        // "-Port:70000" or "-Port:abc" fail TryParse and leave the saved port
                        // unchanged.
                        if (ushort.TryParse(commands[1], out port))
                        {
                            ServerSettings.Default.Port = port;
                            ServerSettings.Save();
                            Console.WriteLine("Changed Port To: " + port);
                        }
                        else
                            Console.WriteLine("Unable to change Port to: " + commands[1]);
                    }
                    else
                        Console.WriteLine("Please enter the target port in the form \"-Port:8080\"");
                    break;
                case "-UseLocalHost":
                    // With this flag set, OwinService.Start registers only the localhost URL.
                    ServerSettings.Default.UseLocalHost = true;
                    ServerSettings.Save();
                    Console.WriteLine("Using Local Host");
                    break;
                case "-UseRemoteIP":
                    ServerSettings.Default.UseLocalHost = false;
                    ServerSettings.Save();
                    Console.WriteLine("Using another IP. This may require the server to be run as administrator");
                    break;
                default:
                    // -Config reaches this branch because Main passes every argument, including
                    // the mode switch itself.
                    if (!commands[0].Equals("-Config"))
                        Console.WriteLine("Unrecognized command: " + arg);
                    break;
            }
        }
    }

    /// <summary>
    /// Service object driven by Topshelf: Start opens the web host and Stop disposes it. _webApp
    /// holds the host between the two calls, so Stop relies on Start having completed.
    /// </summary>
    public class OwinService
    {
        IDisposable _webApp;

        public void Start()
        {
            StartOptions startOptions = new StartOptions();
            startOptions.Urls.Add("http://localhost:" + ServerSettings.Default.Port + "/EvvoMex/Pyxis/V1");

            if (ServerSettings.Default.UseLocalHost == false)
                startOptions.Urls.Add("http://+:" + ServerSettings.Default.Port + "/EvvoMex/Pyxis/V1");

            // WebApp.Start begins listening on every URL registered above and builds the pipeline
            // through StartUp. The returned IDisposable is the only handle for stopping it.
            _webApp = WebApp.Start<StartUp>(startOptions);

            // These reads of RotatorStorage happen after the listener is already up, so requests
            // can arrive before the instance count is printed.
            Console.WriteLine("Loading instances from: " + RotatorStorage.instanceDataFileName);
            Console.WriteLine("Loading instances, Found: " + RotatorStorage.RotatorInstanceIDs.Count);
        }

        public void Stop()
        {
            // Disposing the host stops the listener and releases its URL bindings.
            _webApp.Dispose();
        }
    }

    // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
    public class RotatorController : ApiController
    {
        // api/Rotator/Instances/
        public List<RotatorInstance> GetInstances()
        {
            // Returns the RotatorStorage list object itself, which Web API serializes as JSON. The
            // try/catch wrapper here is the pattern every action in this controller repeats.
            try
            {
                return RotatorStorage.RotatorInstanceIDs;
            }
            catch (Exception ex)
            {
                // JsonConvert.SerializeObject(ex) turns the original exception's fields, such as
                // its message and stack trace, into text. The caller therefore sees them inside
                // the new exception's Message.
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/Instances/Default/
        [Route("api/Rotator/Instances/Default/")]
        public RotatorInstance GetDefaultInstance()
        {
            try
            {
                // DefaultInstance holds whatever PostSetDefault or GetNewRotatorInstance last
                // stored.
                return RotatorStorage.DefaultInstance;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/Instances/Default/
        [Route("api/Rotator/Instances/Default/")]
        public void PostSetDefault([FromBody]RotatorInstance value)
        {
            try
            {
                // List.Contains compares using RotatorInstance's Equals, so the posted body must
                // equal an existing entry. Otherwise the default stays unchanged and the request
                // fails with the wrapped exception.
                if (RotatorStorage.RotatorInstanceIDs.Contains(value) == false)
                    throw new Exception("The default instance must already exist in the instances.");

                RotatorStorage.DefaultInstance = value;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/Drivers/LoadedInformation/
        [Route("api/Rotator/Drivers/LoadedInformation/")]
        public List<DriverDetails> GetLoadedDriverInformation()
        {
            try
            {
                // A static call with no instance key, so it does not depend on any entry existing
                // in RotatorStorage.
                return EvvoMex.DriverAccess.Rotator.GetLoadedDriverInfo();
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Position/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Position/")]
        public double GetPosition(string driverGUID, int instanceID)
        {
            try
            {
                // This is the lookup shared by the per-instance actions. new Guid throws
                // FormatException on a malformed GUID string, and the key built from the GUID and
                // the instance number is then passed to GetValue. Any failure is wrapped by the
                // catch below. Example: a GET to .../Rotator/{guid}/0/Position/ reads instance 0
                // of that driver.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Position;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Connected/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Connected/")]
        public bool GetConnected(string driverGUID, int instanceID)
        {
            try
            {
                // Reads the driver's connection state on every call; nothing is cached at this
                // layer.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Connected;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Connected/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Connected/")]
        public void PutConnected(string driverGUID, int instanceID, [FromBody] bool value)
        {
            try
            {
                // The [FromBody] bool is the raw JSON body, for example true, and is written
                // straight to the driver's Connected property.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Connected = value;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/ConnectedCount/
        [Route("api/Rotator/{driverGUID}/{instanceID}/ConnectedCount/")]
        public int GetConnectedCount(string driverGUID, int instanceID)
        {
            try
            {
                // Passes the driver's ConnectedCount through unchanged.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.ConnectedCount;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/ConnectedCount/
        [Route("api/Rotator/{driverGUID}/{instanceID}/ConnectedCount/")]
        public void PutConnectedCount(string driverGUID, int instanceID, [FromBody] int value)
        {
            try
            {
                // The posted integer is assigned directly, with no range check at this layer.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.ConnectedCount = value;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/SetupDialog/
        [Route("api/Rotator/{driverGUID}/{instanceID}/SetupDialog/")]
        public async Task GetSetupDialog(string driverGUID, int instanceID)
        {
            try
            {
                // Task.Run moves the blocking SetupDialog call onto a thread-pool thread, and the
                // await keeps the request open until the call returns. An exception thrown inside
                // the task resurfaces at the await and is wrapped by the catch.
                await Task.Run(() => { RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.SetupDialog(); });
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// actionName and actionParameters each bind to a single path segment. Both are passed to
        /// the driver's Action exactly as received, and its string result becomes the response
        /// body.
        /// </summary>
        [Route("api/Rotator/{driverGUID}/{instanceID}/Action/{actionName}/{actionParameters}")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public string GetAction(string driverGUID, int instanceID, string actionName, string actionParameters)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Action(actionName, actionParameters);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// raw binds from the last path segment as a bool, as in .../CommandBlind/{command}/true.
        /// The command text is passed to the driver unchanged.
        /// </summary>
        [Route("api/Rotator/{driverGUID}/{instanceID}/CommandBlind/{command}/{raw}")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public void GetCommandBlind(string driverGUID, int instanceID, string command, bool raw)
        {
            try
            {
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.CommandBlind(command, raw);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Uses the same binding as CommandBlind and returns the driver's bool reply.
        /// </summary>
        [Route("api/Rotator/{driverGUID}/{instanceID}/CommandBool/{command}/{raw}")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public bool GetCommandBool(string driverGUID, int instanceID, string command, bool raw)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.CommandBool(command, raw);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Uses the same binding as CommandBlind and returns the driver's string reply.
        /// </summary>
        [Route("api/Rotator/{driverGUID}/{instanceID}/CommandString/{command}/{raw}")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public string GetCommandString(string driverGUID, int instanceID, string command, bool raw)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.CommandString(command, raw);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Calls Dispose on the driver object but leaves its entry in RotatorStorage; only
        /// DeleteRotatorInstance removes entries.
        /// </summary>
        [Route("api/Rotator/{driverGUID}/{instanceID}/Dispose/")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public void GetDispose(string driverGUID, int instanceID)
        {
            try
            {
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Halt/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Halt/")]
        public void GetHalt(string driverGUID, int instanceID)
        {
            try
            {
                // Forwards to the driver's Halt. Because the action returns void, Web API answers
                // 204 No Content on success.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Halt();
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Home/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Home/")]
        public void GetHome(string driverGUID, int instanceID)
        {
            try
            {
                // Forwards to the driver's Home. As with Halt, no value comes back, only success
                // or the wrapped exception.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Home();
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/ParkPosition/
        [Route("api/Rotator/{driverGUID}/{instanceID}/ParkPosition/")]
        public float GetParkPosition(string driverGUID, int instanceID)
        {
            try
            {
                // ParkPosition is a float on the driver. This GET reads it, and PutParkPosition
                // below writes the JSON number from the body.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.ParkPosition;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/ParkPosition/
        [Route("api/Rotator/{driverGUID}/{instanceID}/ParkPosition/")]
        public void PutParkPosition(string driverGUID, int instanceID, [FromBody]float value)
        {
            try
            {
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.ParkPosition = value;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Park/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Park/")]
        public void GetPark(string driverGUID, int instanceID)
        {
            try
            {
                // Forwards to the driver's Park with no arguments.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Park();
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Move/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Move/")]
        public void PutMove(string driverGUID, int instanceID, [FromBody]float value)
        {
            try
            {
                // Move and MoveAbsolute both take a float JSON body and forward it unchanged. No
                // range check happens at this layer.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Move(value);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/MoveAbsolute/
        [Route("api/Rotator/{driverGUID}/{instanceID}/MoveAbsolute/")]
        public void PutMoveAbsolute(string driverGUID, int instanceID, [FromBody]float value)
        {
            try
            {
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.MoveAbsolute(value);
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Description/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Description/")]
        public string GetDescription(string driverGUID, int instanceID)
        {
            try
            {
                // Description, DriverInfo and DriverVersion are strings read straight from the
                // driver on each request.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Description;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/DriverInfo/
        [Route("api/Rotator/{driverGUID}/{instanceID}/DriverInfo/")]
        public string GetDriverInfo(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.DriverInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/DriverVersion/
        [Route("api/Rotator/{driverGUID}/{instanceID}/DriverVersion/")]
        public string GetDriverVersion(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.DriverVersion;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/InterfaceVersion/
        [Route("api/Rotator/{driverGUID}/{instanceID}/InterfaceVersion/")]
        public short GetInterfaceVersion(string driverGUID, int instanceID)
        {
            try
            {
                // InterfaceVersion is a short, which Web API serializes as a plain JSON number.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.InterfaceVersion;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Name/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Name/")]
        public string GetName(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Name;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/SupportedActions/
        [Route("api/Rotator/{driverGUID}/{instanceID}/SupportedActions/")]
        public System.Collections.ArrayList GetSupportedActions(string driverGUID, int instanceID)
        {
            try
            {
                // Returns the driver's ArrayList as is, so its elements are serialized according
                // to their runtime types.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.SupportedActions;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/CanReverse/
        [Route("api/Rotator/{driverGUID}/{instanceID}/CanReverse/")]
        public bool GetCanReverse(string driverGUID, int instanceID)
        {
            try
            {
                // CanReverse, IsHomed, IsHoming and IsMoving are bool properties read live from
                // the driver on each request.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.CanReverse;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/IsHomed/
        [Route("api/Rotator/{driverGUID}/{instanceID}/IsHomed/")]
        public bool GetIsHomed(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.IsHomed;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/IsHoming/
        [Route("api/Rotator/{driverGUID}/{instanceID}/IsHoming/")]
        public bool GetIsHoming(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.IsHoming;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/IsMoving/
        [Route("api/Rotator/{driverGUID}/{instanceID}/IsMoving/")]
        public bool GetIsMoving(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.IsMoving;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Reverse/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Reverse/")]
        public bool GetReverse(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Reverse;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/Reverse/
        [Route("api/Rotator/{driverGUID}/{instanceID}/Reverse/")]
        public void PutReverse(string driverGUID, int instanceID, [FromBody]bool value)
        {
            try
            {
                // Writes the posted bool to the driver's Reverse property, the same value
                // GetReverse reads back.
                RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.Reverse = value;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/StepSize/
        [Route("api/Rotator/{driverGUID}/{instanceID}/StepSize/")]
        public float GetStepSize(string driverGUID, int instanceID)
        {
            try
            {
                // StepSize is read-only here; no PUT route exists for it in this controller.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.StepSize;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/TargetPosition/
        [Route("api/Rotator/{driverGUID}/{instanceID}/TargetPosition/")]
        public float GetTargetPosition(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.TargetPosition;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/MaxInstances/
        [Route("api/Rotator/{driverGUID}/{instanceID}/MaxInstances/")]
        public int GetMaxInstances(string driverGUID, int instanceID)
        {
            try
            {
                // MaxInstances and MaxClients are read through a specific instance key, so a
                // stored instance of that driver must exist before either can be queried.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.MaxInstances;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/MaxClients/
        [Route("api/Rotator/{driverGUID}/{instanceID}/MaxClients/")]
        public int GetMaxClients(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.MaxClients;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/DriverGUID/
        [Route("api/Rotator/{driverGUID}/{instanceID}/DriverGUID/")]
        public Guid GetDriverGUID(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.DriverGUID;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/DriverName/
        [Route("api/Rotator/{driverGUID}/{instanceID}/DriverName/")]
        public string GetDriverName(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.DriverName;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/FriendlyName/
        [Route("api/Rotator/{driverGUID}/{instanceID}/FriendlyName/")]
        public string GetFriendlyName(string driverGUID, int instanceID)
        {
            try
            {
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.FriendlyName;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        // api/Rotator/{driverGUID}/{instanceID}/DriverInstanceID/
        [Route("api/Rotator/{driverGUID}/{instanceID}/DriverInstanceID/")]
        public int GetDriverInstanceID(string driverGUID, int instanceID)
        {
            try
            {
                // DriverInstanceID comes from the driver object itself, not from the instanceID
                // route value used for the lookup.
                return RotatorStorage.RotatorInstances.GetValue(new RotatorInstance(new Guid(driverGUID), instanceID)).Rotator.DriverInstanceID;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// Creating an instance uses a GET request. RotatorStorage.AddNewInstance does the creation
        /// from the parsed driver GUID and returns the new key.
        /// </summary>
        [Route("api/Rotator/Add/{driverGUID}/")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public RotatorInstance GetNewRotatorInstance(string driverGUID)
        {
            try
            {
                RotatorInstance rotatorInstance = RotatorStorage.AddNewInstance(new Guid(driverGUID));

                // The new instance becomes the default only when it is the sole entry. Adding to
                // an empty store gives Count 1, so it becomes the default; a second add gives
                // Count 2, and the existing default is kept.
                if (RotatorStorage.RotatorInstanceIDs.Count == 1 && RotatorStorage.RotatorInstanceIDs.Contains(rotatorInstance))
                    RotatorStorage.DefaultInstance = rotatorInstance;

                return rotatorInstance;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }

        /// <summary>
        /// The method name starts with Delete, so Web API maps this action to the HTTP DELETE verb.
        /// </summary>
        [Route("api/Rotator/Delete/Instance/{driverGUID}/{instanceID}")]
        // Route note: The route parameter cannot have any slashes in between or after {}. No curly brace is also supported.
        public RotatorInstance DeleteRotatorInstance(string driverGUID, int instanceID)
        {
            try
            {
                RotatorInstance rotatorInstance = new RotatorInstance(new Guid(driverGUID), instanceID);

                // An unknown key is ignored and the constructed key is still returned, so the
                // response looks the same whether or not anything was removed.
                if (RotatorStorage.RotatorInstanceIDs.Contains(rotatorInstance))
                {
                    // The key is removed from both the ID list and the instance map before
                    // SaveInstances persists the result. DefaultInstance is not changed here.
                    RotatorStorage.RotatorInstanceIDs.Remove(rotatorInstance);
                    RotatorStorage.RotatorInstances.RemoveValue(rotatorInstance);
                    RotatorStorage.SaveInstances();
                }

                return rotatorInstance;
            }
            catch (Exception ex)
            {
                throw new Exception(JsonConvert.SerializeObject(ex));
            }
        }
    }

    /// <summary>
    /// Wraps an IRotator together with a Status object. Every read of the Rotator property first
    /// calls CommandTimer.Reset, so the timer restarts each time the driver is fetched through this
    /// wrapper; code that reaches myRotator directly skips that reset.
    /// </summary>
    class RotatorTimer
    {
        /// <summary>
        /// Created once per wrapper and never replaced, because the property is get-only.
        /// </summary>
        internal Status CommandTimer { get; } = new Status();

        private IRotator myRotator;

        internal RotatorTimer(IRotator rotator)
        {
            // The rotator is stored once at construction and never reassigned afterwards.
            myRotator = rotator;
        }

        internal IRotator Rotator
        {
            get
            {
                CommandTimer.Reset();
                return myRotator;
            }
        }
    }
}
