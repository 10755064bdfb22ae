/*
 * The first test drives DomainDispatcher with a hand-made service provider and records the order
 * in which handlers and a registered callback run. The second calls AddDomain on an empty
 * ServiceCollection and checks selected registrations. The nested event types form a small
 * hierarchy, with ElementEvent above Created and Renamed, so a handler of the base type also sees
 * each derived event. Handler appends its name to a shared list and may answer with one follow-up
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers;
using VALNOTEC.BELROTIX.Estimator.Domain.Configuration;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Tests
{
    public class DispatcherAndRegistrationTests
    {
        [Fact]
        public async Task The_dispatcher_runs_the_handlers_and_callbacks_of_an_event_then_the_events_they_answer_with()
        {
            var seen = new List<string>();
            var followUp = new Renamed();
            // Provider answers only the IEnumerable of handlers for each event type; any other
            // type gives null.
            var provider = new Provider(new Dictionary<Type, object>
            {
                [typeof(IEnumerable<IDomainEventHandler<Created>>)] = new IDomainEventHandler<Created>[] { new Handler<Created>(seen, "created", followUp) },
                [typeof(IEnumerable<IDomainEventHandler<ElementEvent>>)] = new IDomainEventHandler<ElementEvent>[] { new Handler<ElementEvent>(seen, "element") },
                [typeof(IEnumerable<IDomainEventHandler<Renamed>>)] = new IDomainEventHandler<Renamed>[] { new Handler<Renamed>(seen, "renamed") }
            });
            IDomainDispatcher dispatcher = new DomainDispatcher();
            // The callback is registered on the dispatcher itself, not through the provider.
            dispatcher.Register<Created>((e, context) => { seen.Add("callback"); return Task.CompletedTask; });
            var recorder = new EventRecorder();
            recorder.Record(new Created());

            await dispatcher.DispatchEventRecordersAsync(provider, recorder, recorder);

            // The expected order traced: Created reaches its own handler, which answers with
            // Renamed, then the ElementEvent handler, then the callback; only after that is the
            // follow-up Renamed dispatched, to its handler and again to the ElementEvent one.
            Assert.Equal(new[] { "created", "element", "callback", "renamed", "element" }, seen);
        }

        [Fact]
        public void The_domain_registration_maps_each_service_interface_to_its_class_and_each_handler_to_its_event()
        {
            var services = new ServiceCollection();

            services.AddDomain();

            Assert.Equal(typeof(RenameProposalService), Single(services, typeof(IRenameProposalService)).ImplementationType);
            // A class named otherwise than its interface is taken when it is the one implementing it.
            Assert.Equal(typeof(CopyProposalBreakdownStructureService), Single(services, typeof(ICopyPBSService)).ImplementationType);
            // Scoped means one cache instance is shared within each DI scope.
            Assert.Equal(ServiceLifetime.Scoped, Single(services, typeof(IProposalBreakdownStructureCache)).Lifetime);
            // The spread service needs a proposal's curve library, which only its caller has.
            Assert.DoesNotContain(services, s => s.ServiceType == typeof(ISpreadResourceService));
            Assert.Contains(services, s => s.ServiceType == typeof(IDomainEventHandler<UserCreated>) && s.ImplementationType == typeof(OnUserCreated));
            Assert.Equal(typeof(DomainDispatcher), Single(services, typeof(IDomainDispatcher)).ImplementationType);
        }

        /// <summary>
        /// services.Single throws when the type is registered zero times or more than once, so each
        /// lookup also checks there is exactly one registration.
        /// </summary>
        private static ServiceDescriptor Single(IServiceCollection services, Type serviceType) =>
            services.Single(s => s.ServiceType == serviceType);

        private abstract class ElementEvent : DomainEvent { }

        private sealed class Created : ElementEvent { }

        private sealed class Renamed : ElementEvent { }

        /// <summary>
        /// Handles one event type. When answer is set, it returns that event in a new recorder as
        /// its response, which the dispatcher then handles in turn; otherwise it returns
        /// DomainEventResponse.Empty.
        /// </summary>
        private sealed class Handler<T> : IDomainEventHandler<T> where T : DomainEvent
        {
            private readonly List<string> seen;
            private readonly string name;
            private readonly DomainEvent answer;

            public Handler(List<string> seen, string name, DomainEvent answer = null)
            {
                this.seen = seen;
                this.name = name;
                this.answer = answer;
            }

            public Task<DomainEventResponse> HandleAsync(T @event, IDomainContext context)
            {
                seen.Add(name);
                if (answer == null)
                    return Task.FromResult(DomainEventResponse.Empty);

                var recorder = new EventRecorder();
                recorder.Record(answer);
                return Task.FromResult(new DomainEventResponse(recorder));
            }
        }

        private sealed class Provider : IServiceProvider
        {
            private readonly IDictionary<Type, object> services;

            public Provider(IDictionary<Type, object> services) => this.services = services;

            /// <summary>
            /// Looks up the exact Type key; unknown types yield null instead of throwing.
            /// </summary>
            public object GetService(Type serviceType) => services.TryGetValue(serviceType, out var service) ? service : null;
        }
    }
}
