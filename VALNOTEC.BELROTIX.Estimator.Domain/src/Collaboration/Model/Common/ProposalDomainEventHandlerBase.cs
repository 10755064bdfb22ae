/*
 * Turns one domain event into a stored collaboration record and a follow-up collaboration event.
 * HandleAsync drives the work: it builds the acting user, then calls the abstract hooks to find
 * the source, its proposal, the container, the activity feed and the payload. It creates an event
 * record, saves it, and returns both the record and the wrapped collaboration event in the
 * response. Derived handlers supply the lookups and the storage. The second class closes the
 * generics for events whose source, container and proposal are all the same proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    /// <summary>
    /// TSource is the aggregate the event concerns, TContainer the aggregate it sits in, TActivity
    /// the feed the record is added to, TEventInfo the stored record and TData its payload.
    /// </summary>
    public abstract class ProposalDomainEventHandlerBase
    <
        TEvent,
        TActivity,
        TEventInfo,
        TSource,
        TContainer,
        TData
    >
        : DomainEventHandlerBase
        where TEvent : DomainEvent
        where TActivity : ActivityFeed
        where TEventInfo : EventInfo
        where TSource : AggregateRoot
        where TContainer : AggregateRoot
        where TData : EventData
    {
        // // Constructors

        public ProposalDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {

        }

        // // Methods

        public async Task<DomainEventResponse> HandleAsync(TEvent @event, SharedKernel.IDomainContext context)
        {
            // 1. Create user assignment
            var user = GetUserInfo(context.GetDomainContext().User);

            // 2. Locate entity
            var source = await GetSourceAsync(@event);

            // 3. Get proposal
            var proposal = await GetProposalAsync(source, @event);

            // The check runs after the proposal is loaded but before the container, feed and
            // payload lookups and before any save, so a skipped event writes nothing and returns
            // DomainEventResponse.Empty.
            if (Skip(@event, proposal))
            {
                return DomainEventResponse.Empty;
            }

            // 5. Locate container
            var container = await GetContainerAsync(source, @event);

            // 4. Locate activity and payload
            var activity = await GetActivityAsync(source, @event);
            // The payload is built only after the container is located, because GetData receives
            // both the source and the container.
            var data = await GetData(source, container, @event);

            // 4. Create event info
            var eventInfo = Create(activity, user, data, @event.Timestamp.ToZoneTimestamp(context.Zone));

            // Save Event
            SaveEvent(eventInfo);

            // 6. Create Domain Event (Collaboration)
            return GetResponse(eventInfo, WrapEvent(GetCollaborationEvent(new CollaborationEventArgs
            {
                Event = @event,
                User = user,
                EventInfo = eventInfo,
                Activity = activity,
                Source = source,
                Proposal = proposal
            })));
        }

        /// <summary>
        /// HandleAsync calls these hooks in a fixed order: source, proposal, container, activity,
        /// data, create, save, then collaboration event.
        /// </summary>
        protected abstract Task<TActivity> GetActivityAsync(TSource source, TEvent @event);
        protected abstract Task<TSource> GetSourceAsync(TEvent @event);
        protected abstract Task<Proposal> GetProposalAsync(TSource source, TEvent @event);
        /// <summary>
        /// Called only after SaveEvent, so the EventInfo in the args is the record that was just
        /// handed to storage.
        /// </summary>
        protected abstract CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args);
        protected abstract Task<TData> GetData(TSource source, TContainer container, TEvent @event);
        protected abstract TEventInfo Create(TActivity activity, UserInfo user, TData data, ZoneTimestamp timestamp);
        protected abstract void SaveEvent(TEventInfo eventInfo);

        /// <summary>
        /// Derived handlers that need a container override this, and both derived bases shown here
        /// do.
        /// </summary>
        protected virtual Task<TContainer> GetContainerAsync(TSource source, TEvent @event)
        {
            return null;
        }

        /// <summary>
        /// Returning true ends HandleAsync before anything is stored; by default no event is
        /// skipped.
        /// </summary>
        protected virtual bool Skip(TEvent @event, Proposal proposal)
        {
            return false;
        }

        /// <summary>
        /// Loads a proposal by id directly from the repository, with no cache argument.
        /// </summary>
        protected async Task<Proposal> GetProposalAsync(EntityId id)
        {
            return await Provider
                .GetService<IProposalRepository>()
                .FindByAsync(id);
        }

        /// <summary>
        /// HandleAsync does not call this; derived handlers can use it to read a proposal's general
        /// info by the proposal's id.
        /// </summary>
        protected async Task<ProposalGeneralInfo> GetProposalGeneralInfoAsync(EntityId proposalId)
        {
            return await Provider
                .GetService<IProposalGeneralInfoRepository>()
                .FindByAsync(proposalId);
        }

        /// <summary>
        /// Bundles what GetCollaborationEvent needs; the container and payload are not included.
        /// </summary>
        protected sealed class CollaborationEventArgs
        {
            public TEvent Event;
            public UserInfo User;
            public TEventInfo EventInfo;
            public TActivity Activity;
            public TSource Source;
            public Proposal Proposal;
        }
    }

    /// <summary>
    /// For events whose source is the proposal itself, so one proposal fills the source, container
    /// and proposal roles.
    /// </summary>
    public abstract class ProposalDomainEventHandlerBase<TEvent, TData>
    : ProposalDomainEventHandlerBase
    <
        TEvent,
        ProposalActivityFeed,
        ProposalEventInfo,
        Proposal,
        Proposal,
        TData
    >
        where TEvent : DomainEvent
        where TData : EventData
    {
        // // Constructors

        public ProposalDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {

        }

        // // ProposalDomainEventHandlerBase<TEvent, ProposalActivityFeed, ProposalEventInfo, Proposal, Proposal, TData> Methods

        protected override async Task<ProposalActivityFeed> GetActivityAsync(Proposal source, TEvent @event)
        {
            // The proposal's feed is found by the proposal id, so the event does not affect which
            // feed is chosen.
            return await Provider
                .GetService<IProposalActivityRepository>()
                .FindBySourceAsync(source.Id);
        }


        /// <summary>
        /// The source already is the proposal, so it is returned as a completed task with no
        /// repository call.
        /// </summary>
        protected override Task<Proposal> GetProposalAsync(Proposal source, TEvent @event)
        {
            return Task.FromResult(source);
        }

        /// <summary>
        /// The container is the same proposal object, so no lookup is needed.
        /// </summary>
        protected override Task<Proposal> GetContainerAsync(Proposal source, TEvent @event)
        {
            return Task.FromResult(source);
        }

        protected override ProposalEventInfo Create(ProposalActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            return ProposalEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvent(ProposalEventInfo eventInfo)
        {
            Provider.GetService<IProposalEventInfoRepository>().Create(eventInfo);
        }

        /// <summary>
        /// Sealed so derived handlers implement the two-argument overload; the container is dropped
        /// because it is the same object as the source.
        /// </summary>
        protected sealed override Task<TData> GetData(Proposal source, Proposal container, TEvent @event)
        {
            return GetData(source, @event);
        }

        protected abstract Task<TData> GetData(Proposal source, TEvent @event);

        /// <summary>
        /// Loads the activity feed by id, then fetches the proposal named by its Source through the
        /// repository lookup.
        /// </summary>
        protected virtual async Task<Proposal> GetProposalFromActivityAsync(EntityId id)
        {
            var activity = await Provider
                .GetService<IProposalActivityRepository>()
                .FindByAsync(id);

            return await GetProposalAsync(activity.Source);
        }
    }
}
