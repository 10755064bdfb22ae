/*
 * Contract that returns the current handler as a string.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public interface ITokenHandlerService
    {
        string GetCurrentHanlder();
    }
}
