/*
 * Turns one batch domain event into stored event records and follow-up domain events. HandleAsync
 * casts each inner event to TInnerEvent and resolves its source and proposal, and Skip may drop
 * it. For kept events it then gathers the container, activity feed and data, builds an event
 * record stamped with the inner event's own time in the context's zone, and asks the subclass for
 * a collaboration event. Records are saved together after the loop through SaveEvents, and the
 * events each record raises plus the collaboration events are wrapped into the response.
 * Subclasses fix the source, activity and record types and supply the lookups, the record factory
 * and the persistence.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    public abstract class ProposalBatchDomainEventHandlerBase<TEvent, TInnerEvent, TActivity, TEventInfo, TSource, TContainer, TData>
        : BatchDomainEventHandlerBase where TEvent : BatchDomainEvent
                                      where TInnerEvent : DomainEvent
                                      where TActivity : ActivityFeed
                                      where TEventInfo : EventInfo
                                      where TSource : AggregateRoot
                                      where TContainer : AggregateRoot
                                      where TData : EventData
    {
        protected abstract Task<TActivity> GetActivityAsync(TSource source, TInnerEvent innerEvent);
        protected abstract Task<TSource> GetSourceAsync(TInnerEvent innerEvent);
        protected abstract Task<Proposal> GetProposalAsync(TSource source, TInnerEvent innerEvent);

        protected abstract CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args);
        protected abstract Task<TData> GetData(TSource source, TContainer container, TInnerEvent innerEvent);
        protected abstract TEventInfo Create(TActivity activity, UserInfo user, TData data, ZoneTimestamp timestamp);
        protected abstract void SaveEvents(IEnumerable<TEventInfo> eventInfoList);

        #region Ctor
        public ProposalBatchDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {
            proposalRepository = Provider.GetService<IProposalRepository>();
            generalInfoRepository = Provider.GetService<IProposalGeneralInfoRepository>();
        }
        #endregion of Ctor

        #region CQC - Handle
        public async Task<DomainEventResponse> HandleAsync(TEvent @event, IDomainContext context)
        {
            // The user is resolved once per batch, so every record in it carries the same user.
            UserInfo user = GetUserInfo(context.GetDomainContext().User);
            var eventInfoList = new List<TEventInfo>();
            var eventList = new List<DomainEvent>();

            // A direct cast, so an inner event of another type throws here; because saving happens
            // only after the loop, nothing from that batch has been saved by then.
            foreach (var innerEvent in @event.InnerEvents.Select(e => (TInnerEvent)e))
            {
                TSource source = await GetSourceAsync(innerEvent);
                Proposal proposal = await GetProposalAsync(source, innerEvent);
                // Skip runs before the container, activity and data lookups, so a skipped event
                // costs no further queries and adds neither a record nor an event.
                if (Skip(innerEvent, proposal)) continue;

                TContainer container = await GetContainerAsync(source, innerEvent);
                TActivity activity = await GetActivityAsync(source, innerEvent);

                TData data = await GetData(source, container, innerEvent);

                // The time comes from the inner event rather than the handling moment, converted
                // into the zone of the current context.
                TEventInfo eventInfo = Create(activity, user, data, innerEvent.Timestamp.ToZoneTimestamp(context.Zone));

                CollaborationEvent collaborationEvent = GetCollaborationEvent(new CollaborationEventArgs
                {
                    Event = innerEvent,
                    User = user,
                    EventInfo = eventInfo,
                    Activity = activity,
                    Source = source,
                    Proposal = proposal
                });

                // For each inner event, the response gets that record's own events first, followed
                // by its collaboration event.
                eventInfoList.Add(eventInfo);
                eventList.AddRange(eventInfo.GetEvents());
                eventList.Add(collaborationEvent);
            }
            // One save for the whole batch: if any lookup throws part-way, this call saves no
            // records; an empty batch saves an empty list and returns an empty wrapped response.
            SaveEvents(eventInfoList);
            return GetResponse(WrapEvents(eventList));
        }
        #endregion of CQC - Handle

        #region Helpers
        /// <summary>
        /// Returns a null task rather than a completed one, so awaiting it in HandleAsync requires
        /// subclasses to override it; both subclasses here do.
        /// </summary>
        protected virtual Task<TContainer> GetContainerAsync(TSource source, TInnerEvent innerEvent) => null;
        /// <summary>
        /// By default every inner event is processed.
        /// </summary>
        protected virtual bool Skip(TInnerEvent innerEvent, Proposal proposal) => false;
        #endregion of Helpers


        #region Data Access
        /// <summary>
        /// A null cache is passed straight to the repository unless a subclass overrides this.
        /// </summary>
        protected virtual IProposalCache ProposalCache => null;
        /// <summary>
        /// Subclasses use this to load a proposal by id; it honours any ProposalCache override.
        /// </summary>
        protected async Task<Proposal> GetProposalAsync(EntityId id) => await proposalRepository.FindByAsync(id, ProposalCache);

        protected virtual IProposalGeneralInfoCache ProposalGeneralInfoCache => null;
        protected async Task<ProposalGeneralInfo> GetProposalGeneralInfoAsync(EntityId proposalId) => await generalInfoRepository.FindByAsync(proposalId, ProposalGeneralInfoCache);

        private IProposalRepository proposalRepository;

        private IProposalGeneralInfoRepository generalInfoRepository;
        #endregion of Data Access

        #region CollaborationEventArgs
        /// <summary>
        /// Bundles everything gathered for one inner event into the single argument of
        /// GetCollaborationEvent; EventInfo is built by then but not yet saved.
        /// </summary>
        protected sealed class CollaborationEventArgs
        {
            public TInnerEvent Event;
            public UserInfo User;
            public TEventInfo EventInfo;
            public TActivity Activity;
            public TSource Source;
            public Proposal Proposal;
        }
        #endregion of CollaborationEventArgs
    }
}
