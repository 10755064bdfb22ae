/*
 * Turns any exception thrown by an MVC action it is applied to into a JSON body holding the
 * exception's message, with status 499 for EstimatorUnauthorizeException and 500 for every other
 * exception.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure
{
    public sealed class AuthorizationExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            // The type test also matches subclasses of EstimatorUnauthorizeException, and their
            // Message is the fixed text because that override is sealed.
            if (context.Exception is EstimatorUnauthorizeException)
            {
                context.Result = CreateResult(context.Exception.Message, 499);
            }
            else
            {
                context.Result = CreateResult(context.Exception.Message, 500);
            }
        }

        private static JsonResult CreateResult(string message,int code)
        {
            return new JsonResult(message) { StatusCode = code };
        }
    }
}
