/*
 * A command with no data that requests an offline license deactivation.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class DeactivateByCode
    {
    }
}
