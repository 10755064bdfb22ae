/*
 * Carries the response code used for an offline validation request.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class ValidateByCode
    {
        public string Response { get; set; }
    }
}
