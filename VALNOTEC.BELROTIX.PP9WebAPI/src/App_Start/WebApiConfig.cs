using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI
{
    /// <summary>
    /// Web API routes: the attribute routes of the controllers, then the convention route, where the
    /// Get/Post prefix of an action picks it by the HTTP method.
    /// </summary>
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
