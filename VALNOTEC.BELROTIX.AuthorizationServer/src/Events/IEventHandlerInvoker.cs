using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    /// <summary>
    /// Service to manage event handlers
    /// </summary>
    public interface IEventHandlerInvoker
    {
        /// <summary>
        /// Raises an event of any AuthorizationEvent type to the handlers for that type.
        /// </summary>
        Task Raise<T>(T @event) where T : AuthorizationEvent;
    }
}
