/*
 * Handles a ProposalActivityPBSDeleted event by finding the activity feed whose source is the
 * event's SourceId, then fetching the feeds that FindHierarchicalActivityFeeds returns for it. It
 * gathers those feeds into one ActivityFeedDeletedBatch and records the batch on a new
 * EventRecorder, which becomes the handler's response.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{ 
    public sealed class OnProposalActivityPBSDeleted : DomainEventHandlerBase, IDomainEventHandler<ProposalActivityPBSDeleted>
    {
        public OnProposalActivityPBSDeleted(IServiceProvider provider) : base(provider)
        { }

        public async Task<DomainEventResponse> HandleAsync(ProposalActivityPBSDeleted @event, IDomainContext context)
        {
            IProposalBreakdownStructureActivityRepository repository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
            ProposalBreakdownStructureActivityFeed activityFeed = await repository.FindBySourceAsync(@event.SourceId);

            EventRecorder recorder = new EventRecorder();

            var activityFeeds = repository.FindHierarchicalActivityFeeds(activityFeed);
            // One batch event carries every returned feed, so consumers get a single event instead
            // of one per feed.
            var score = new ActivityFeedDeletedBatch();                
            foreach (var item in activityFeeds)
            {
                score.Add(item);
            }

            recorder.Record(score);
            return this.GetResponse(recorder);
        }
    }
}
