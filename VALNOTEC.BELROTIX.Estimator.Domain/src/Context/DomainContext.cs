/*
 * Holds per-operation context for domain code: the session id, the acting user, a tag provider,
 * the zone and a logger. All of the constructor arguments are required. It also records domain
 * events in an in-memory list that is reachable only through the explicitly implemented
 * IDomainEventRecorder interface.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Context
{
	public sealed class DomainContext : IDomainContext, IDomainEventRecorder
	{
		/// <summary>
		/// GetEvents hands out this same list rather than a copy, so a later Clear also empties
		/// what an earlier caller is holding.
		/// </summary>
		private readonly IList<DomainEvent> events;
		private readonly DomainLogger logger;

		public DomainContext(EntityId session, User user,
			ITagProvider taggable, ZoneInfo zone)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (user == null)
			{
				throw new ArgumentNullException(nameof(user));
			}

			if (taggable == null)
			{
				throw new ArgumentNullException(nameof(taggable));
			}

			if (zone == null)
			{
				throw new ArgumentNullException(nameof(zone));
			}

			this.events = new List<DomainEvent>();
			this.logger = new DomainLogger();

			this.User = user;
			this.Taggable = taggable;
			this.Session = session;
			this.Zone = zone;
		}

		public EntityId Session { get; private set; }

		public EntityId UserId => this.User.Id;

		public User User { get; private set; }

		public ITagProvider Taggable { get; private set; }

		public ZoneInfo Zone { get; private set; }

		/// <summary>
		/// Logger and LogInfo both return the single DomainLogger created in the constructor, seen
		/// through two different interfaces.
		/// </summary>
		public IDomainLogger Logger => this.logger;

		public IDomainLogInfo LogInfo => this.logger;

		void IDomainEventRecorder.Record(DomainEvent @event) =>
			this.events.Add(@event);

		IEnumerable<DomainEvent> IDomainEventRecorder.GetEvents() =>
			this.events;

		void IDomainEventRecorder.Clear() => this.events.Clear();
	}
}
