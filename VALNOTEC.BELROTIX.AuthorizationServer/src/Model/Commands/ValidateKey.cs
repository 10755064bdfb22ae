/*
 * Carries the single license key that a validation request checks.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class ValidateKey
    {
        public string Key { get; set; }
    }
}
