/*
 * Collects event handler types once, at construction, by scanning the assembly that defines
 * AuthorizationEvent and the entry assembly for types implementing any IEventHandler<>. Distinct
 * drops repeats when both are the same assembly. GetEventHandlers returns the live list, so types
 * added later through AddEventHandler are seen by later raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    public sealed class EventHandlerManager : IEventHandlerManager
    {
        private List<Type> handlers;
        private readonly IServiceProvider serviceProvider;

        public EventHandlerManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            LoadHandlers();
        }

        private void LoadHandlers()
        {
            var entryAssembly = Assembly.GetEntryAssembly();

            var assembly = typeof(AuthorizationEvent).GetTypeInfo().Assembly;

            var assemblyEventHandlers = assembly.GetTypes().Where(IsEventhandler);
            var entryAssemblyEventHandlers = entryAssembly.GetTypes().Where(IsEventhandler);

            this.handlers = assemblyEventHandlers.Concat(entryAssemblyEventHandlers).Distinct().ToList();
        }

        public IEnumerable<Type> GetEventHandlers() => handlers;

        public void AddEventHandler(Type handler)
        {
            // Types without an IEventHandler<> interface are silently ignored; no duplicate check
            // is made.
            if (IsEventhandler(handler))
                this.handlers.Add(handler);
        }

        private bool IsEventhandler(Type type) => type.GetInterfaces().Any(i => i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == typeof(IEventHandler<>));
    }
}
