/*
 * Exception with one fixed message, thrown by SessionsController.Revoke when the caller lacks
 * delete rights; AuthorizationExceptionFilter answers it with status 500.
 */
using System;
namespace VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure
{
    public class NotEnoughRightsException : Exception
    {
        public NotEnoughRightsException() : base()
        {
        }

        public override sealed string Message
        {
            get
            { return "Sorry, your role needs permission to use that feature."; }
        }
    }
}
