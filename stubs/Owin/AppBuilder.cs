// Stand-in for OWIN's IAppBuilder (Owin) and Web API's UseWebApi extension (System.Web.Http.Owin):
// the application's Startup hands its Web API configuration to the host through them.
using System.Net.Http;
using System.Web.Http;

namespace Owin
{
    /// <summary>
    /// The application being built; the host passes one to the Startup's Configuration method.
    /// </summary>
    public interface IAppBuilder
    {
    }

    internal class AppBuilder : IAppBuilder
    {
        /// <summary>
        /// The handler every request of the host is passed to; null until the Startup sets one.
        /// </summary>
        internal HttpMessageHandler Handler { get; set; }
    }

    public static class WebApiAppBuilderExtensions
    {
        /// <summary>
        /// Makes the Web API server of this configuration the handler of the application.
        /// </summary>
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            ((AppBuilder)app).Handler = new HttpServer(configuration);
            return app;
        }
    }
}
