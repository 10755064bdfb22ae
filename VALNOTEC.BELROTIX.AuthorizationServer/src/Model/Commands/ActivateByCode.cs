/*
 * Carries the license key and response code for offline activation.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class ActivateByCode
    {
        public string Key { get; set; }
        public string Response { get; set; }
    }
}
