/*
 * Starts the ASP.NET application and registers Web API configuration through WebApiConfig.Register
 * at startup.
 */
using System.Web;
using System.Web.Http;

namespace VALNOTEC.BELROTIX.PP9WebAPI
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
