using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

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
            // The controllers are all in this assembly; looking no further keeps Mono from loading the WPF types
            // that fields of VALNOTEC.Core's models have.
            config.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(
                t => t.Assembly == typeof(WebApiConfig).Assembly && t.IsClass && !t.IsAbstract && typeof(IHttpController).IsAssignableFrom(t)));
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
