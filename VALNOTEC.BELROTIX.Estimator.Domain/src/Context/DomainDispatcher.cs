using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Context
{
	/// <summary>
	/// Runs, for each event, the handlers the provider holds for the event's type and for each of
	/// its base types, then the registered callbacks; events the handlers answer with are
	/// dispatched in turn. An event is dispatched once, however often it is handed in.
	/// </summary>
	public sealed class DomainDispatcher : IDomainDispatcher
	{
		private readonly List<KeyValuePair<Type, Func<DomainEvent, IDomainContext, Task>>> callbacks;
		private readonly HashSet<DomainEvent> dispatched;

		public DomainDispatcher()
		{
			this.callbacks = new List<KeyValuePair<Type, Func<DomainEvent, IDomainContext, Task>>>();
			this.dispatched = new HashSet<DomainEvent>(ReferenceEqualityComparer.Instance);
		}

		public IDomainContext Context { get; set; }

		public async Task DispatchAsync<T>(T @event, IServiceProvider provider) where T : DomainEvent
		{
			if (@event == null)
			{
				throw new ArgumentNullException(nameof(@event));
			}

			if (provider == null)
			{
				throw new ArgumentNullException(nameof(provider));
			}

			if (!this.dispatched.Add(@event))
			{
				return;
			}

			var responses = new List<DomainEventResponse>();

			foreach (var handler in GetHandlers(@event.GetType(), provider))
			{
				var response = await handler(@event, this.Context);
				if (response != null && response.HasEvents)
				{
					responses.Add(response);
				}
			}

			foreach (var callback in this.callbacks.Where(c => c.Key.IsInstanceOfType(@event)).ToArray())
			{
				await callback.Value(@event, this.Context);
			}

			foreach (var response in responses)
			{
				foreach (var next in response.GetEvents().ToArray())
				{
					await DispatchAsync(next, provider);
				}
			}
		}

		public void Register<T>(Func<T, IDomainContext, Task> callback) where T : DomainEvent
		{
			if (callback == null)
			{
				throw new ArgumentNullException(nameof(callback));
			}

			this.callbacks.Add(new KeyValuePair<Type, Func<DomainEvent, IDomainContext, Task>>(
				typeof(T), (e, context) => callback((T)e, context)));
		}

		/// <summary>
		/// Handlers are looked up as IEnumerable of IDomainEventHandler of the event type and of
		/// each base type down to DomainEvent, as the handler interface is contravariant; a handler
		/// class met twice runs once.
		/// </summary>
		private static IEnumerable<Func<DomainEvent, IDomainContext, Task<DomainEventResponse>>> GetHandlers(Type eventType, IServiceProvider provider)
		{
			var handlerTypes = new HashSet<Type>();

			for (var type = eventType; type != null && typeof(DomainEvent).IsAssignableFrom(type); type = type.BaseType)
			{
				var handlerInterface = typeof(IDomainEventHandler<>).MakeGenericType(type);
				var handlers = provider.GetService(typeof(IEnumerable<>).MakeGenericType(handlerInterface)) as IEnumerable<object>;
				if (handlers == null)
				{
					continue;
				}

				var handle = handlerInterface.GetMethod(nameof(IDomainEventHandler<DomainEvent>.HandleAsync));
				foreach (var handler in handlers.Where(h => h != null && handlerTypes.Add(h.GetType())))
				{
					yield return (e, context) => Invoke(handle, handler, e, context);
				}
			}
		}

		private static Task<DomainEventResponse> Invoke(MethodInfo handle, object handler, DomainEvent @event, IDomainContext context)
		{
			try
			{
				return (Task<DomainEventResponse>)handle.Invoke(handler, new object[] { @event, context });
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
