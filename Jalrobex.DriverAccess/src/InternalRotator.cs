/*
 * Implements IRotator as a thin REST client. Every member except SkyPAOffset and SetupDialog sends
 * one request through APIAccess.Access, on a route made of apiString plus a segment named after
 * the member. The constructor runs first and must succeed, because it picks which RotatorInstance
 * to talk to and builds apiString from that instance's DriverGUID and InstanceID. Reads use Get or
 * GetString and return the deserialized reply, while setters and moves use Put with the new value.
 * Nothing is cached, so each property read is a fresh round trip, and each catch rethrows the
 * exception unchanged to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RestSharp;

using EvvoMex.Rotator;

namespace Jalrobex.DriverAccess
{
    internal class InternalRotator : IRotator
    {
        /// <summary>
        /// Route prefix "&lt;DriverGUID&gt;/&lt;InstanceID&gt;/", set once by
        /// LoadRotatorIDSettings; each request appends its own segment to it, such as "Halt/".
        /// </summary>
        private string apiString;

        /// <summary>
        /// The initializer's new RotatorInstance is replaced in the constructor, either by the
        /// caller's argument or by the server's default instance.
        /// </summary>
        private RotatorInstance rotatorinstance = new RotatorInstance();
        /// <summary>
        /// If the instance list cannot be fetched, the server's exception escapes the constructor,
        /// so no object exists without an apiString.
        /// </summary>
        public InternalRotator(RotatorInstance ri)
        {
            LoadRotatorIDSettings(ri);
        }
        /// <summary>
        /// Keeps the caller's ri when the server lists no instances or when its list contains ri.
        /// Otherwise it uses the reply from Instances/Default/, or a new RotatorInstance if that
        /// reply is null.
        /// </summary>
        private void LoadRotatorIDSettings(RotatorInstance ri)
        {
            try
            {
                rotatorinstance = ri;
                // An empty route requests the base route of APIAccess.Access, and the reply is
                // read as the list of available instances.
                List<RotatorInstance> instancesList = APIAccess.Access.Get<List<RotatorInstance>>(new RestRequest(""));
                if (instancesList.Count > 0)
                {
                    // List.Contains compares items with RotatorInstance.Equals, so whether ri
                    // counts as listed depends on how that type defines equality.
                    if (!instancesList.Contains(rotatorinstance)) //We dont have an instanceID chosen
                        rotatorinstance = APIAccess.Access.Get<RotatorInstance>(new RestRequest("Instances/Default/")) ?? new RotatorInstance();
                }
            }
            catch
            {
                // A bare throw keeps the original stack trace; the same try/catch pattern wraps
                // every member below.
                throw;
            }
            // Example: a DriverGUID in Guid's default hyphenated form with InstanceID 2 gives
            // "<guid>/2/", so Halt() then requests "<guid>/2/Halt/".
            apiString = rotatorinstance.DriverGUID.ToString() + "/" + rotatorinstance.InstanceID + "/";
        }

        public void SetupDialog ()
        { }
        /// <summary>
        /// Returns the server's text for apiString + "Action/&lt;name&gt;/&lt;parameters&gt;/". A
        /// null actionName reaches Uri.EscapeDataString, which throws ArgumentNullException.
        /// </summary>
        public string Action(string actionName, string actionParameters)
        {
            try
            {
            // An empty segment would leave "//" in the route, so "none" stands in for empty or
            // null parameters.
            if (string.IsNullOrEmpty(actionParameters))
                actionParameters = "none";

            // The action name and parameters are escaped, so '?' or '#' in them stays in its own
            // path segment.
            return (APIAccess.Access.GetString(new RestRequest(apiString + "Action/" + Uri.EscapeDataString(actionName) + "/" + Uri.EscapeDataString(actionParameters) + "/")));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Sends the command and discards the reply text. raw is written with bool.ToString(), so
        /// the route ends in "True/" or "False/".
        /// </summary>
        public void CommandBlind(string command, bool raw)
        {
            try
            {
                 APIAccess.Access.GetString(new RestRequest(apiString + "CommandBlind/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/"));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the same route shape as CommandBlind under "CommandBool/", but the reply is
        /// deserialized as a bool instead of being ignored.
        /// </summary>
        public bool CommandBool(string command, bool raw)
        {
            try
            {
                return APIAccess.Access.Get< bool>(new RestRequest(apiString + "CommandBool/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/"));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Like CommandBool, but the reply comes back as plain text through GetString.
        /// </summary>
        public string CommandString(string command, bool raw)
        {
            try
            {
                return (APIAccess.Access.GetString(new RestRequest(apiString + "CommandString/" + Uri.EscapeDataString(command) + "/" + raw.ToString() + "/")));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Asks the server to dispose its side of the instance. apiString and rotatorinstance stay
        /// set, so later calls still go to the same route.
        /// </summary>
        public void Dispose()
        {
            try
            {
                APIAccess.Access.GetString(new RestRequest(apiString + "Dispose/"));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Halt, Home and Park are commands sent as GetString requests, and their reply text is
        /// ignored.
        /// </summary>
        public void Halt()
        {
            try
            {
                APIAccess.Access.GetString(new RestRequest(apiString + "Halt/"));
            }
            catch
            {
                throw;
            }
        }
        public void Home()
        {
            try
            {
                APIAccess.Access.GetString(new RestRequest(apiString + "Home/"));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the command methods, moves go through Put with the route and a float. Move passes
        /// deltaDegrees and MoveAbsolute passes position; the two differ only in route.
        /// </summary>
        public void Move(float deltaDegrees)
        {
            try
            {
                APIAccess.Access.Put <float>(new RestRequest(apiString + "Move/"),deltaDegrees);
            }
            catch
            {
                throw;
            }
        }
        public void MoveAbsolute(float position)
        {
            try
            {
                APIAccess.Access.Put <float>(new RestRequest(apiString + "MoveAbsolute/"), position);
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Reading sends a Get on "Connected/" and assigning sends a Put with the new value. No
        /// local flag is kept, so the getter reports the server's answer, not the last value set
        /// here.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "Connected/")));
                }
                catch
                {
                    throw;
                }
            }
            set 
            {
                try
                {
                    APIAccess.Access.Put<bool>(new RestRequest(apiString + "Connected/"), value);
                }
                catch
                {
                    throw;
                }
            }
        }
        public string Description
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "Description/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public string DriverInfo
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "DriverInfo/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public string DriverVersion
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "DriverVersion/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public short InterfaceVersion
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<short>(new RestRequest(apiString + "InterfaceVersion/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public string Name
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "Name/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// The server's list is copied into a new ArrayList on every read; if Get returns null, the
        /// ArrayList constructor throws ArgumentNullException.
        /// </summary>
        public ArrayList SupportedActions
        {
            get
            {
                try
                {
                    return new ArrayList(APIAccess.Access.Get<List<object>>(new RestRequest(apiString + "SupportedActions/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// CanReverse, IsHomed, IsHoming and IsMoving are each a separate request, so two reads in
        /// a row can differ if the server's state changes between them.
        /// </summary>
        public bool CanReverse
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "CanReverse/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public bool IsHomed
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsHomed/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public bool IsHoming
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsHoming/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public bool IsMoving
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "IsMoving/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Position is fetched on every access, so polling it while IsMoving is true returns the
        /// server's latest value each time.
        /// </summary>
        public float Position
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<float>(new RestRequest(apiString + "Position/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Reads through Get and writes through Put on the same "ParkPosition/" route.
        /// </summary>
        public float ParkPosition
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<float>(new RestRequest(apiString + "ParkPosition/")));
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    APIAccess.Access.Put<float>(new RestRequest(apiString + "ParkPosition/"), value);
                }
                catch
                {
                    throw;
                }
            }
        }
        public void Park()
        {
            try
            {
                APIAccess.Access.GetString(new RestRequest(apiString + "Park/"));
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the same Get/Put pair on "Reverse/"; only the server holds the value.
        /// </summary>
        public bool Reverse
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<bool>(new RestRequest(apiString + "Reverse/")));
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    APIAccess.Access.Put<bool>(new RestRequest(apiString + "Reverse/"), value);
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Has only a getter, so this class cannot assign it.
        /// </summary>
        public float StepSize
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<float>(new RestRequest(apiString + "StepSize/")));
                }
                catch
                {
                    throw;
                }
            }
             
        }
        public float TargetPosition
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<float>(new RestRequest(apiString + "TargetPosition/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public int MaxInstances
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<int>(new RestRequest(apiString + "MaxInstances/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public int MaxClients
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<int>(new RestRequest(apiString + "MaxClients/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Asked of the server at "DriverGUID/", not taken from rotatorinstance.DriverGUID, which
        /// only fixes the route.
        /// </summary>
        public Guid DriverGUID
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<Guid>(new RestRequest(apiString + "DriverGUID/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public string DriverName
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "DriverName/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        public string FriendlyName
        {
            get
            {
                try
                {
                    return (APIAccess.Access.GetString(new RestRequest(apiString + "FriendlyName/")));
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// The setter Puts the given count exactly as passed; no increment or decrement happens on
        /// this side.
        /// </summary>
        public int ConnectedCount
        {
            get
            {
                try
                {
                    return (APIAccess.Access.Get<int>(new RestRequest(apiString + "ConnectedCount/")));
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    APIAccess.Access.Put<int>(new RestRequest(apiString + "ConnectedCount/"), value);
                }
                catch
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// The only member held in this object: it is never sent to the server and starts at 0 for
        /// each new InternalRotator.
        /// </summary>
        public float SkyPAOffset { get; set; }
        /// <summary>
        /// Asked of the server, not read from the rotatorinstance.InstanceID that went into
        /// apiString.
        /// </summary>
        public int DriverInstanceID {
            get
            {
                try
                {
                    return APIAccess.Access.Get<int>(new RestRequest(apiString + "DriverInstanceID/"));
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
