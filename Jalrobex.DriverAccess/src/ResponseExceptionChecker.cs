/*
 * Turns a RestSharp response into either an exception or a normal return. A transport failure
 * stored in ErrorException is thrown before the status code is looked at. After that, some client
 * and server error codes throw a plain Exception whose message is the code's name. A 500 rethrows
 * the exception the server serialized, and every other code, including unlisted ones, returns
 * normally. NetworkHelpers.RemoteFileExists calls Check before it reads Content.
 */
using System;
using System.Net;

using RestSharp;

using Newtonsoft.Json;

namespace Jalrobex.DriverAccess
{
    public static class ResponseExceptionChecker
    {
        /// <summary>
        /// Example: a 404 throws Exception("NotFound"), while 409 Conflict, 502 BadGateway or 504
        /// GatewayTimeout returns without error. A normal return is therefore not proof that the
        /// request succeeded.
        /// </summary>
        public static void Check(IRestResponse response)
        {
            if (response.ErrorException != null)
            {
                // Checked before the switch, so a network-level failure surfaces as itself rather
                // than as a status-code message.
                throw response.ErrorException;
            }
            switch (response.StatusCode)
            {
                // Cases that only break end Check just as default does; every 1xx, 2xx and 3xx
                // code listed here lands there.
                case HttpStatusCode.Continue:
                    break;
                case HttpStatusCode.SwitchingProtocols:
                    break;
                case HttpStatusCode.OK:
                    break;
                case HttpStatusCode.Created:
                    break;
                case HttpStatusCode.Accepted:
                    break;
                case HttpStatusCode.NonAuthoritativeInformation:
                    break;
                case HttpStatusCode.NoContent:
                    break;
                case HttpStatusCode.ResetContent:
                    break;
                case HttpStatusCode.PartialContent:
                    break;
                case HttpStatusCode.MultipleChoices:
                    break;
                case HttpStatusCode.MovedPermanently:
                    break;
                case HttpStatusCode.Found:
                    break;
                case HttpStatusCode.SeeOther:
                    break;
                case HttpStatusCode.NotModified:
                    break;
                case HttpStatusCode.UseProxy:
                    break;
                case HttpStatusCode.Unused:
                    break;
                case HttpStatusCode.TemporaryRedirect:
                    break;
                case HttpStatusCode.BadRequest:
                    throw new Exception("BadRequest");
                case HttpStatusCode.Unauthorized:
                    throw new Exception("Unauthorized");
                case HttpStatusCode.PaymentRequired:
                    break;
                case HttpStatusCode.Forbidden:
                    throw new Exception("Forbidden");
                case HttpStatusCode.NotFound:
                    throw new Exception("NotFound");
                case HttpStatusCode.MethodNotAllowed:
                    throw new Exception("MethodNotAllowed");
                case HttpStatusCode.NotAcceptable:
                    throw new Exception("NotAcceptable");
                case HttpStatusCode.ProxyAuthenticationRequired:
                    break;
                case HttpStatusCode.RequestTimeout:
                    throw new Exception("RequestTimeout");
                case HttpStatusCode.Conflict:
                    break;
                case HttpStatusCode.Gone:
                    break;
                case HttpStatusCode.LengthRequired:
                    break;
                case HttpStatusCode.PreconditionFailed:
                    throw new Exception("PreconditionFailed");
                case HttpStatusCode.RequestEntityTooLarge:
                    throw new Exception("RequestEntityTooLarge");
                case HttpStatusCode.RequestUriTooLong:
                    break;
                case HttpStatusCode.UnsupportedMediaType:
                    break;
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    break;
                case HttpStatusCode.ExpectationFailed:
                    throw new Exception("ExpectationFailed");
                case HttpStatusCode.InternalServerError:
                    // The 500 body is read as ExceptionData. Its ExceptionMessage holds JSON for
                    // an Exception, which is rebuilt and thrown to the caller instead of a generic
                    // error.
                    try
                    {
                        var ExceptionData = JsonConvert.DeserializeObject<ExceptionData>(response.Content);
                        var inner = JsonConvert.DeserializeObject<Exception>(ExceptionData.ExceptionMessage);
                        throw inner;
                    }
                    catch(Exception e)
                    {
                        throw e;
                    }
                case HttpStatusCode.NotImplemented:
                    throw new Exception("NotImplemented");
                case HttpStatusCode.BadGateway:
                    break;
                case HttpStatusCode.ServiceUnavailable:
                    throw new Exception("ServiceUnavailable");
                case HttpStatusCode.GatewayTimeout:
                    break;
                case HttpStatusCode.HttpVersionNotSupported:
                    break;
                default:
                    break;
            }

        }
    }
}
