// Stand-in for OWIN self-hosting (Microsoft.Owin.Hosting): StartOptions and WebApp.Start serve the
// application's handler on each URL with an HttpListener; a "+" or "*" host means every address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    /// <summary>
    /// The URLs the application is served on, each with its path base.
    /// </summary>
    public class StartOptions
    {
        /// <summary>
        /// Only the URL list is kept here; Katana's StartOptions also has Port, AppStartup,
        /// ServerFactory and Settings, and this stub has none of them.
        /// </summary>
        public IList<string> Urls { get; } = new List<string>();
    }

    public static class WebApp
    {
        /// <summary>
        /// Creates the Startup, lets it configure the application and serves it on every URL of the options.
        /// Disposing the result stops serving.
        /// </summary>
        public static IDisposable Start<TStartup>(StartOptions options)
        {
            // This builder holds a single handler, which only UseWebApi sets. Katana's IAppBuilder
            // also has Use, Build, New and Properties for composing a middleware pipeline, and the
            // interface in this stub declares none of them.
            var app = new AppBuilder();
            object startup = Activator.CreateInstance(typeof(TStartup));
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { app });
            // A Startup that registers nothing makes this stub throw InvalidOperationException.
            // Katana instead builds an empty pipeline, which answers every request with 404.
            if (app.Handler == null)
                throw new InvalidOperationException("The Startup set no handler for the application.");

            var host = new ListenerHost(app.Handler);
            try
            {
                // A URL on every address goes first: as under http.sys it also serves the other URLs
                // of its port, which an HttpListener here cannot bind beside it.
                foreach (string url in options.Urls.OrderBy(u => ListenerHost.OnEveryAddress(u) ? 0 : 1))
                    host.Listen(url);
            }
            catch
            {
                host.Dispose();
                throw;
            }
            return host;
        }
    }

    internal class ListenerHost : IDisposable
    {
        readonly HttpMessageInvoker invoker;
        readonly List<HttpListener> listeners = new List<HttpListener>();
        readonly HashSet<int> everyAddressPorts = new HashSet<int>();

        internal ListenerHost(HttpMessageHandler handler)
        {
            invoker = new HttpMessageInvoker(handler, true);
        }

        static string HostOf(string url) => url.Split('/')[2].Split(':')[0];

        internal static bool OnEveryAddress(string url) => HostOf(url) == "+" || HostOf(url) == "*";

        internal void Listen(string url)
        {
            // Uri cannot parse a "+" or "*" host; the HttpListener takes "+" for every address.
            bool everyAddress = OnEveryAddress(url);
            var uri = new Uri(everyAddress ? url.Replace("//" + HostOf(url) + ":", "//localhost:") : url);
            if (!everyAddress && everyAddressPorts.Contains(uri.Port))
                return;
            string pathBase = uri.AbsolutePath.TrimEnd('/');
            var listener = new HttpListener();
            listener.Prefixes.Add((everyAddress ? uri.Scheme + "://+:" + uri.Port : uri.GetLeftPart(UriPartial.Authority)) + pathBase + "/");
            if (everyAddress)
                everyAddressPorts.Add(uri.Port);
            listeners.Add(listener);
            try
            {
                listener.Start();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to listen on " + url + ": " + ex.Message, ex);
            }
            Task.Run(() => Accept(listener, pathBase));
        }

        async Task Accept(HttpListener listener, string pathBase)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch
                {
                    // The listener was stopped.
                    return;
                }
                var ignored = Task.Run(() => Serve(context, pathBase));
            }
        }

        async Task Serve(HttpListenerContext context, string pathBase)
        {
            HttpListenerRequest req = context.Request;
            HttpListenerResponse res = context.Response;
            try
            {
                // The application sees the request as sent, still escaped, with the URL's path base
                // removed.
                string path = req.RawUrl;
                if (path.StartsWith(pathBase, StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(pathBase.Length);
                if (!path.StartsWith("/"))
                    path = "/" + path;

                var request = new HttpRequestMessage(new HttpMethod(req.HttpMethod), req.Url.GetLeftPart(UriPartial.Authority) + path);
                request.Content = new StreamContent(req.InputStream);
                foreach (string name in req.Headers.AllKeys)
                {
                    string[] values = req.Headers.GetValues(name);
                    if (!request.Headers.TryAddWithoutValidation(name, values))
                        request.Content.Headers.TryAddWithoutValidation(name, values);
                }
                bool isLocal = req.IsLocal;
                request.Properties["MS_IsLocal"] = new Lazy<bool>(() => isLocal);

                using (HttpResponseMessage response = await invoker.SendAsync(request, CancellationToken.None))
                {
                    res.StatusCode = (int)response.StatusCode;
                    if (response.ReasonPhrase != null)
                        res.StatusDescription = response.ReasonPhrase;
                    var headers = response.Headers.AsEnumerable();
                    if (response.Content != null)
                        headers = headers.Concat(response.Content.Headers);
                    foreach (var header in headers)
                    {
                        if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            res.ContentType = string.Join(", ", header.Value);
                        else
                            res.AddHeader(header.Key, string.Join(", ", header.Value));
                    }
                    byte[] body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    res.ContentLength64 = body.Length;
                    await res.OutputStream.WriteAsync(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    res.StatusCode = 500;
                    Console.WriteLine(ex.Message);
                }
                catch
                {
                }
            }
            finally
            {
                try
                {
                    res.Close();
                }
                catch
                {
                }
            }
        }

        public void Dispose()
        {
            foreach (var listener in listeners)
            {
                try
                {
                    listener.Close();
                }
                catch
                {
                }
            }
            invoker.Dispose();
        }
    }
}
