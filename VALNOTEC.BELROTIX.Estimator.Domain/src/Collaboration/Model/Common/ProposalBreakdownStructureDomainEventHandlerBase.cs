/*
 * Fills in the single-event proposal handler for events raised on a proposal breakdown structure.
 * The feed is found by the structure's id, the owning proposal also serves as the container, and
 * one event record is created and saved per event. Repositories are fetched from the service
 * provider on every call rather than kept in fields, and no lookup here passes a cache.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    public abstract class ProposalBreakdownStructureDomainEventHandlerBase<TEvent, TData>
    : ProposalDomainEventHandlerBase
    <
        TEvent,
        ProposalBreakdownStructureActivityFeed,
        ProposalBreakdownStructureEventInfo,
        ProposalBreakdownStructure,
        Proposal,
        TData
    >
        where TEvent : DomainEvent
        where TData : EventData
    {
        // // Constructors

        public ProposalBreakdownStructureDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {

        }

        // // ProposalDomainEventHandlerBase<TEvent, ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureEventInfo, ProposalBreakdownStructure, Proposal, TData> Methods

        protected override async Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, TEvent @event)
        {
            // Looked up by the structure's id, so the event itself does not affect which feed is
            // used.
            return await Provider
                .GetService<IProposalBreakdownStructureActivityRepository>()
                .FindBySourceAsync(source.Id);
        }

        protected override async Task<Proposal> GetProposalAsync(ProposalBreakdownStructure source, TEvent @event)
        {
            return await GetProposalAsync(source.Proposal);
        }

        /// <summary>
        /// The container is the proposal, so HandleAsync runs the proposal lookup twice: once for
        /// the proposal and once here.
        /// </summary>
        protected override async Task<Proposal> GetContainerAsync(ProposalBreakdownStructure source, TEvent @event)
        {
            return await GetProposalAsync(source, @event);
        }

        protected override ProposalBreakdownStructureEventInfo Create(ProposalBreakdownStructureActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            // A new id from EntityId.NextId is paired with activity.Id, so the record belongs to
            // the feed found for this structure.
            return ProposalBreakdownStructureEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvent(ProposalBreakdownStructureEventInfo eventInfo)
        {
            // Writes a single record per handled event, unlike the batch base's CreateBatch.
            Provider.GetService<IProposalBreakdownStructureEventInfoRepository>().Create(eventInfo);
        }

        protected async Task<ProposalBreakdownStructure> GetProposalBreakdownStructureAsync(EntityId id)
        {
            return await Provider
                .GetService<IProposalBreakdownStructureRepository>()
                .FindByAsync(id);
        }

        protected async Task<ProposalBreakdownStructure> GetProposalBreakdownStructureFromActivityAsync(EntityId id)
        {
            // The feed is resolved by id first; the breakdown structure it points at through
            // Source is loaded next.
            var activity = await Provider
                .GetService<IProposalBreakdownStructureActivityRepository>()
                .FindByAsync(id);

            return await GetProposalBreakdownStructureAsync(activity.Source);
        }
    }
}
