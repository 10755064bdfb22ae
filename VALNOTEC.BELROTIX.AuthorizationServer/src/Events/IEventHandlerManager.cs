using System;
using System.Collections.Generic;


namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    /// <summary>
    /// Event handlers management service
    /// </summary>
    public interface IEventHandlerManager
    {

        /// <summary>
        /// Get event handlers
        /// </summary>
        /// <returns>List of event handlers</returns>
        IEnumerable<Type> GetEventHandlers();

        /// <summary>
        /// Add a new event handler
        /// </summary>
        /// <param name="handler">The new event handler to manage</param>
        void AddEventHandler(Type handler);
    }
}
