/*
 * Carries the license key for an online activation request.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class ActivateOnLine
    {
        public string Key { get; set; }
    }
}
