/*
 * Specialises the batch proposal event handler for events whose source is a proposal breakdown
 * structure. It supplies how the activity feed, the owning proposal, the container and the stored
 * event records are found and written. The three repositories are resolved once in the constructor
 * and reused by every override. The breakdown-structure and activity lookups also pass the three
 * cache properties, which return null unless a derived handler overrides them.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    public abstract class ProposalBreakdownStructureBatchDomainEventHandlerBase<TEvent, TInnerEvent, TData>
    : ProposalBatchDomainEventHandlerBase
    <
        TEvent,
        TInnerEvent,
        ProposalBreakdownStructureActivityFeed,
        ProposalBreakdownStructureEventInfo,
        ProposalBreakdownStructure,
        Proposal,
        TData
    >
        where TEvent : BatchDomainEvent
        where TInnerEvent : DomainEvent
        where TData : EventData
    {
        // // Fields

        private IProposalBreakdownStructureActivityRepository activityRepository;
        private IProposalBreakdownStructureEventInfoRepository eventInfoRepository;
        private IProposalBreakdownStructureRepository pbsRepository;

        // // Constructors

        public ProposalBreakdownStructureBatchDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {
            // Resolved once here, so a handler instance uses the same repositories for every event
            // it processes; the single-event base fetches them from the provider on each call
            // instead.
            this.activityRepository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
            this.eventInfoRepository = Provider.GetService<IProposalBreakdownStructureEventInfoRepository>();
            this.pbsRepository = Provider.GetService<IProposalBreakdownStructureRepository>();
        }

        // // ProposalBatchDomainEventHandlerBase<TEvent, TInnerEvent, ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureEventInfo, ProposalBreakdownStructure, Proposal, TData> Methods

        protected override async Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, TInnerEvent innerEvent)
        {
            // The feed is found by the breakdown structure's own id, so the inner event plays no
            // part in choosing it.
            return await activityRepository.FindBySourceAsync(source.Id, ProposalBreakdownStructureActivityFeedCache, UserCache);
        }

        protected override async Task<Proposal> GetProposalAsync(ProposalBreakdownStructure source, TInnerEvent innerEvent)
        {
            return await GetProposalAsync(source.Proposal);
        }

        /// <summary>
        /// A breakdown structure's container is its proposal, so this reuses the proposal lookup
        /// instead of a separate query.
        /// </summary>
        protected override async Task<Proposal> GetContainerAsync(ProposalBreakdownStructure source, TInnerEvent innerEvent)
        {
            return await GetProposalAsync(source, innerEvent);
        }

        protected override ProposalBreakdownStructureEventInfo Create(ProposalBreakdownStructureActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            // Each record gets a fresh id from EntityId.NextId and is tied to the feed through
            // activity.Id, carrying the acting user, the payload and the zone-adjusted time.
            return ProposalBreakdownStructureEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvents(IEnumerable<ProposalBreakdownStructureEventInfo> eventInfoList)
        {
            // The whole list goes to the repository in one CreateBatch call rather than one write
            // per event.
            eventInfoRepository.CreateBatch(eventInfoList);
        }

        protected async Task<ProposalBreakdownStructure> GetProposalBreakdownStructureAsync(EntityId id)
        {
            return await pbsRepository.FindByAsync(id, ProposalBreakdownStructureCache);
        }

        protected async Task<ProposalBreakdownStructure> GetProposalBreakdownStructureFromActivityAsync(EntityId id)
        {
            // Two steps: the feed is loaded by its own id, then the breakdown structure named by
            // the feed's Source is loaded.
            var activity = await activityRepository.FindByAsync(id, ProposalBreakdownStructureActivityFeedCache, UserCache);

            return await GetProposalBreakdownStructureAsync(activity.Source);
        }

        /// <summary>
        /// Returns null here; a derived handler overrides it to hand its own cache to the
        /// breakdown-structure lookup.
        /// </summary>
        protected virtual IProposalBreakdownStructureCache ProposalBreakdownStructureCache
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null here; overriding it supplies a cache to both activity-feed lookups.
        /// </summary>
        protected virtual IProposalBreakdownStructureActivityFeedCache ProposalBreakdownStructureActivityFeedCache
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Passed alongside the feed cache to both activity-feed lookups; null unless a derived
        /// handler overrides it.
        /// </summary>
        protected virtual UserManagement.Model.IUserCache UserCache
        {
            get
            {
                return null;
            }
        }
    }
}
