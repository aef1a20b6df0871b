/*
 * Wraps RestSharp calls to a fixed rotator API path, on localhost or a configured server. Each
 * verb method builds a fresh client from the current InstancedSettings.Settings, stamps its verb
 * on the caller's request and executes it. The response then goes to
 * ResponseExceptionChecker.Check, and the body is read as the requested type only after the check
 * returns.
 */
using System;
using RestSharp;
using RestSharp.Authenticators;
using Newtonsoft.Json;

namespace Jalrobex.DriverAccess
{
    internal class APIAccess
    {
        internal static class Access
        {
            internal static T Get<T>(RestRequest request) where T : new()
            {
                var client = Build();
                // This overwrites any verb already on the request, so one request object can be
                // reused across verbs.
                request.Method = Method.GET;
                IRestResponse response = client.Execute(request);
                // Any exception from the check propagates unchanged, and the body is then never
                // deserialized.
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
                // Reads the raw content with Json.NET rather than RestSharp's typed deserializer,
                // which GetTemp uses instead.
                return JsonConvert.DeserializeObject<T>(response.Content);
            }

            internal static T GetTemp<T>(RestRequest request) where T : new()
            {
                var client = Build();
                request.Method = Method.GET;
                IRestResponse<T> response = client.Execute<T>(request);
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
                return response.Data;
            }

            internal static string GetString(RestRequest request)
            {
                var client = Build();
                request.Method = Method.GET;
                IRestResponse response = client.Execute(request);
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
                // The body must be a JSON string literal: a body of "ok" with quotes yields ok,
                // while unquoted text fails to parse.
                return JsonConvert.DeserializeObject<string>(response.Content);
            }

            internal static void Put<T>(RestRequest request, T objectToPut)
            {
                var client = Build();
                request.Method = Method.PUT;
                request.AddJsonBody(objectToPut);
                IRestResponse response = client.Execute(request);
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
            }

            internal static T Post<T>(RestRequest request, T objectToPost) where T : new()
            {
                var client = Build();
                request.Method = Method.POST;
                request.AddJsonBody(objectToPost);
                // The response body is read back into the same type that was posted.
                IRestResponse<T> response = client.Execute<T>(request);
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
                return response.Data;
            }

            internal static T Delete<T>(RestRequest request) where T : new()
            {
                var client = Build();
                request.Method = Method.DELETE;
                IRestResponse<T> response = client.Execute<T>(request);
                try { ResponseExceptionChecker.Check(response); }
                catch { throw; }
                return response.Data;
            }

            private static RestClient Build()
            {
                // A new client is built on every call, so changes to the port or server address
                // apply from the next request.
                var client = new RestClient(BuildAPIAddress());
                // The timeout is in milliseconds, so this is 10 seconds.
                client.Timeout = 10000;
                return client;
            }

            private static Uri BuildAPIAddress()
            {
                string ipAddress = "localhost";
                int portNumber = InstancedSettings.Settings.PortNumber;

                if (!InstancedSettings.Settings.UseLocalHost)
                {
                    ipAddress = InstancedSettings.Settings.ServerIP.ToString();
                }

                string uriString = "http://" + ipAddress + ":" + portNumber + "/EvvoMex/Pyxis/V1/api/Rotator/";

                Uri uri;
                if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
                {
                    if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    {
                        return uri;
                    }
                }

                // Reached when the address or port leaves text that does not parse as an absolute
                // URI.
                throw new Exception(uriString + " is not a valid Uri");
            }
        }
    }
}
