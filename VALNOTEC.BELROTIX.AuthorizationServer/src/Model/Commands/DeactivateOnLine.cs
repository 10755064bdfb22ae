/*
 * A command with no data that requests an online license deactivation.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class DeactivateOnLine
    {
    }
}
