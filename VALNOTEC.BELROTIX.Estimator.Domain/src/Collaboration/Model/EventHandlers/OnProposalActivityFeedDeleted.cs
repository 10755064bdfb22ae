/*
 * Turns a batch of proposal activity feed deletions into one recorded deletion event that covers
 * each deleted root feed and the feeds the repository finds in its hierarchy. The handler collects
 * the root feeds from the inner events and asks the repository to expand them. It copies every
 * returned feed info into a single ActivityFeedDeletedBatch and records it. The work is
 * synchronous, so the recorder's response is wrapped in an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalActivityFeedDeleted : DomainEventHandlerBase, IDomainEventHandler<MultipleProposalActivityFeedDeleted>
    {
        public OnProposalActivityFeedDeleted(IServiceProvider provider)
            : base(provider)
        {
        }

        public Task<DomainEventResponse> HandleAsync(MultipleProposalActivityFeedDeleted @event, IDomainContext context)
        {
            var repository = Provider.GetService<IProposalActivityRepository>();
            var eventRecorder = new EventRecorder();

            // The cast assumes every inner event is a ProposalActivityFeedDeleted; any other type
            // throws InvalidCastException. Select is lazy, so the cast runs when the repository
            // enumerates the roots.
            IEnumerable<ProposalActivityFeed> roots = @event.InnerEvents.Select(e => ((ProposalActivityFeedDeleted)e).ActivityFeed);
            IEnumerable<ActivityFeedInfo> activityFeedsInfo = repository.FindHierarchicalActivityFeeds(roots);

            var feedInfoEvent = new ActivityFeedDeletedBatch();

            foreach (var feedInfo in activityFeedsInfo)
            {
                feedInfoEvent.Add(feedInfo);
            }

            // The batch is recorded unconditionally, even when the hierarchy lookup yields no
            // feeds.
            eventRecorder.Record(feedInfoEvent);

            return Task.FromResult(GetResponse(eventRecorder));
        }
    }
}
