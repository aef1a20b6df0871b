/*
 * Configures OWIN to host ASP.NET Web API, routing requests by the api/{controller}/{id} template,
 * where id may be omitted, and by attribute routes on controllers.
 */
using Owin;
using System.Web.Http;

namespace EvvoMex.RotatorServer
{
    public class StartUp
    {
        public void Configuration(IAppBuilder app)
        {
            HttpConfiguration config = new HttpConfiguration();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.MapHttpAttributeRoutes();

            app.UseWebApi(config);
        }
    }
}
