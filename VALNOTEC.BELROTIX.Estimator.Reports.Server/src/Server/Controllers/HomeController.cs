using Microsoft.AspNetCore.Mvc;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// The page the exception handler shows for a request that failed; the response keeps the
        /// handler's status code.
        /// </summary>
        public ActionResult Error()
        {
            return Content("<h2>Error</h2><p>Sorry, there was an error.</p>", "text/html");
        }
    }
}
