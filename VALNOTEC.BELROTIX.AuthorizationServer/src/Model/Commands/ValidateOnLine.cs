/*
 * A command with no data that requests an online license validation.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands
{
    public sealed class ValidateOnLine
    {
    }
}
