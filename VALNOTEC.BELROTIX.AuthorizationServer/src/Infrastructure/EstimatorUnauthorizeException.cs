/*
 * Exception with one fixed message for a missing or invalid token; SessionsController throws it
 * when Authorize fails, and AuthorizationExceptionFilter answers it with status 499.
 */
using System;
namespace VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure
{
    public class EstimatorUnauthorizeException : Exception
    {
        public EstimatorUnauthorizeException() : base()
        {
        }

        public override sealed string Message
        {
            get
            { return "Invalid or missing token authorization"; }
        }
    }
}
