/*
 * Abstraction that returns a session identifier as a string.
 */
namespace VALNOTEC.BELROTIX.Reports.Web.Processing
{
    public interface ISessionProvider
    {
        string GetSessionId();
    }
}
