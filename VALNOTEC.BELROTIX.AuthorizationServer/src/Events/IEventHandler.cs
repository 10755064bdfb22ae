using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    /// <summary>
    /// Subscriber core service
    /// </summary>
    /// <typeparam name="T">The authorization event object</typeparam>
    public interface IEventHandler<T> where T : AuthorizationEvent
    {
        /// <summary>
        /// Handle event method
        /// <param name="event">The object that represents de event</param>
        /// </summary>
        Task Handle(T @event);
    }
}
