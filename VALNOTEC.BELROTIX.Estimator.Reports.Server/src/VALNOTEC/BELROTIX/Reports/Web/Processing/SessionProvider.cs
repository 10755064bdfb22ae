/*
 * Exposes the session ID of the current HTTP request, read through the injected context accessor
 * on each call rather than stored.
 */
using VALNOTEC.BELROTIX.Reports.Web.Processing;
using Microsoft.AspNetCore.Http;

namespace VALNOTEC.BELROTIX.Reports.Web.Processing
{
    public class SessionProvider: ISessionProvider
    {
        private readonly IHttpContextAccessor contextAccessor;

        public SessionProvider(IHttpContextAccessor contextAccessor)
        {
            this.contextAccessor = contextAccessor;
        }

        public string GetSessionId()
        {
            return contextAccessor.HttpContext.Session.Id;
        }
    }
}
