/*
 * Checks whether a URL answers, with one path for Mono and another for other runtimes, and returns
 * false instead of throwing on any failure.
 */
using System;
using System.Net;
using System.IO;

namespace Jalrobex.DriverAccess
{    
	static class NetworkHelpers
	{
		/// <summary>
		/// Evaluated once, when the class is first used, by looking up the Mono.Runtime type.
		/// </summary>
		internal static bool IsMono { get; } = Type.GetType("Mono.Runtime") != null;
		internal static bool RemoteFileExists(string url)
        {
            try {
            if (!IsMono)
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                request.Timeout = 4000;

                // GetResponse throws a WebException for error statuses, and the outer catch turns
                // that into false.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                response.Close();

                return (response.StatusCode == HttpStatusCode.OK);
            }
            else
            {
                // Under Mono, reachability means the given address returns a non-null body.
                var response = new RestSharp.RestClient(url) { Timeout = 4000 }.Execute(new RestSharp.RestRequest(""));
                ResponseExceptionChecker.Check(response);
                // A JSON null body deserializes to null, so the check returns false.
                var obj = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(response.Content);
                if (obj != null)
                    return true;
                else
                    return false;
            }
            }catch
            {
                return false;
            }
        }
    }   
}
