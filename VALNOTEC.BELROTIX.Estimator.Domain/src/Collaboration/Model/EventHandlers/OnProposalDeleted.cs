/*
 * Handles a batch of proposal deletions by deleting the activity feeds of those proposals and
 * recording one batched feed-deleted event. Inner events are indexed by proposal id. Feeds found
 * for the deleted proposals are indexed by feed id, and those ids are given to the delete service.
 * Each successful deletion is traced back, from feed id to proposal to its original deletion
 * event, so every recorded per-feed event keeps that deletion's timestamp.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using static VALNOTEC.BELROTIX.Estimator.Domain.Context.ContextHelpers;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Multiple Proposal Deleted event handler
    /// </summary>
    public sealed class OnProposalDeleted : DomainEventHandlerBase, IDomainEventHandler<MultipleProposalDeleted>
    {
        /// <see cref="DomainEventHandlerBase(IServiceProvider)" />
        public OnProposalDeleted(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="IDomainEventHandler{TDomainEvent}.HandleAsync{TDomainEvent}" />
        public async Task<DomainEventResponse> HandleAsync(MultipleProposalDeleted @event, IDomainContext context)
        {
            _ = context.GetDomainContext().User;

            var repository = Provider.GetService<IProposalActivityRepository>();
            var service = Provider.GetService<IDeleteMultipleProposalActivityFeedService>();

            // The cast throws if any inner event is not a ProposalDeleted. ToDictionary throws if
            // two inner events share a proposal id.
            var proposalEventsData = @event.InnerEvents.Select<DomainEvent, ProposalDeleted>(e => (ProposalDeleted)e)
                .ToDictionary(e => e.Proposal.Id);

            var feedProposalEnumerable = await repository.FindByProposalsAsync(proposalEventsData.Values.Select(e => e.Proposal));
            // Keyed by feed id so each feed the service reports as deleted can be traced back to
            // its proposal. A repeated feed id in the lookup result would make ToDictionary throw.
            var feedProposalData = feedProposalEnumerable
                .ToDictionary<Tuple<ProposalActivityFeed, Proposal>, EntityId>(r => r.Item1.Id);

            var result = await service.DeleteAsync(feedProposalData.Keys);

            // Only Success entries are mapped, so feeds the service did not delete produce no
            // event. The Select is lazy, so the lookups below run when the sequence is enumerated,
            // not here.
            var activityFeedDeletedEvents = result.Success
                .Select(s =>
                {
                    var feed = (ProposalActivityFeed)s.Aggregate;
                    var proposal = feedProposalData[feed.Id].Item2;
                    // Example: a deleted feed F maps to proposal P in feedProposalData, and P's id
                    // selects the ProposalDeleted whose Timestamp is copied.
                    var eventData = proposalEventsData[proposal.Id];
                    return new ProposalActivityFeedDeleted(feed, proposal, eventData.Timestamp);
                });

            var multipleActivityFeedDeletedEvents = new MultipleProposalActivityFeedDeleted(activityFeedDeletedEvents);

            // One batched event is recorded even when nothing was deleted; it then wraps an empty
            // sequence.
            context.Record(multipleActivityFeedDeletedEvents);

            return DomainEventResponse.Empty;
        }
    }
}
