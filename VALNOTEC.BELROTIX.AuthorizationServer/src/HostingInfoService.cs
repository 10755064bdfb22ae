/*
 * Gives the base URL of this server: the configured Host option when it is set, otherwise a URL
 * built from the current request's scheme and host.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using Microsoft.AspNetCore.Http;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public sealed class HostingInfoService
    {
        private AuthorizationServerOptions options;
        private IHttpContextAccessor accessor;
    
        public HostingInfoService(AuthorizationServerOptions options, IHttpContextAccessor accessor)
        {
            this.options = options;         
            this.accessor = accessor;
        }  
    

        public string GetHostUrl()
        { 
            var url = options.Host;
            // Only a null Host falls back, and the fallback needs a current HttpContext to read
            // the request from.
            if (url == null)
            {
                url = accessor.HttpContext.Request.Scheme.BuildUrlFromScheme(accessor.HttpContext.Request.Host.Value);
            }

            return url;
        }        
    }
}
