using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Configuration
{
    /// <summary>
    /// Registers the domain for a host: every service and cache interface IX of the domain with its
    /// class X (or with the one class that implements it, where the class is named otherwise), every
    /// domain event handler, and the dispatcher. The repositories and IRepositoryContext come from
    /// the persistence registration.
    /// </summary>
    public static class DomainConfiguration
    {
        public static void AddDomain(this IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            var types = typeof(DomainConfiguration).Assembly.GetTypes();
            var classes = types.Where(t => t.IsClass && !t.IsAbstract).ToArray();

            // One dispatcher, with its context, per scope (one call or request).
            services.TryAddScoped<IDomainDispatcher, DomainDispatcher>();

            var registrations = types
                .Where(t => t.IsInterface && (GetName(t).EndsWith("Service") || GetName(t).EndsWith("Cache")))
                .Select(contract => new KeyValuePair<Type, Type>(contract, FindImplementation(contract, classes)))
                .Where(r => r.Value != null)
                .ToList();

            // A class the container can't build (it takes a value only its caller has, such as a
            // proposal's curve library) is left to its callers, and so is every class built on it.
            var domainContracts = new HashSet<Type>(registrations.Select(r => r.Key));
            int removed;
            do
            {
                var registered = new HashSet<Type>(registrations.Select(r => r.Key));
                removed = registrations.RemoveAll(r => !CanBuild(r.Value, domainContracts, registered));
            }
            while (removed > 0);

            foreach (var registration in registrations)
            {
                // Caches hold what one call has loaded; services keep no state of their own.
                if (GetName(registration.Key).EndsWith("Cache"))
                    services.TryAddScoped(registration.Key, registration.Value);
                else
                    services.TryAddTransient(registration.Key, registration.Value);
            }

            // Deletes users on behalf of the user of the call.
            services.TryAddTransient<IDeleteMultipleUserService>(p =>
                new DeleteMultipleUserService(p, p.GetService<IDomainDispatcher>().Context.UserId));

            foreach (var handler in classes.Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var contract in handler.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDomainEventHandler<>)))
                    services.TryAddEnumerable(ServiceDescriptor.Transient(contract, handler));
            }

            // Classes the services resolve by their own type; the relocator maps the ids of one copy.
            services.TryAddScoped<ProposalRelocator>();
            services.TryAddTransient<UpdateTravelEstimateExpenses>();
            services.TryAddTransient<TravelEstimateCalculationService>();
            services.TryAddTransient<TravelExpenseMonthlyValuesValidator>();
            services.TryAddTransient<TravelExpenseWeeklyValuesValidator>();
        }

        /// <summary>
        /// The name without the generic arity (IReorderPositionService`1 is IReorderPositionService).
        /// </summary>
        private static string GetName(Type type) =>
            type.Name.IndexOf('`') < 0 ? type.Name : type.Name.Substring(0, type.Name.IndexOf('`'));

        /// <summary>
        /// True when a constructor takes only what the container holds: the provider, services the
        /// domain registers, and interfaces it leaves to the host (repositories and the like).
        /// </summary>
        private static bool CanBuild(Type implementation, HashSet<Type> domainContracts, HashSet<Type> registered) =>
            implementation.GetConstructors().Any(c => c.GetParameters().All(p =>
                p.ParameterType == typeof(IServiceProvider)
                || registered.Contains(p.ParameterType)
                || (p.ParameterType.IsInterface && !domainContracts.Contains(p.ParameterType))));

        private static Type FindImplementation(Type contract, Type[] classes)
        {
            var name = GetName(contract).Substring(1);

            var candidates = classes
                .Where(c => c.IsGenericTypeDefinition == contract.IsGenericTypeDefinition)
                .Where(c => contract.IsGenericTypeDefinition
                    ? c.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == contract)
                    : contract.IsAssignableFrom(c))
                .ToArray();

            return candidates.FirstOrDefault(c => GetName(c) == name)
                ?? (candidates.Length == 1 ? candidates[0] : null);
        }
    }
}
