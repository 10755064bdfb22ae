/*
 * Reacts to MultipleTaskDeleted by deleting the activity feeds of the deleted tasks in one service
 * call. It then records one MultipleTaskActivityFeedDeleted event that holds a
 * TaskActivityFeedDeleted for each feed the service reports as deleted. The class derives directly
 * from DomainEventHandlerBase, so HandleAsync does all the work itself instead of filling hooks. A
 * dictionary keyed by feed id links each deletion result back to the task its feed was paired
 * with.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    using DomainEvents = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;

    public sealed class OnTaskDeleted :
        DomainEventHandlerBase,
        IDomainEventHandler<DomainEvents.MultipleTaskDeleted>
    {
        public OnTaskDeleted(IServiceProvider provider)
            : base(provider)
        {}

        public async Task<DomainEventResponse> HandleAsync(DomainEvents.MultipleTaskDeleted @event, IDomainContext context)
        {
            _ = context.GetDomainContext().User;

            var repository = Provider.GetService<ITaskActivityRepository>();
            var service = Provider.GetService<IDeleteMultipleTaskActivityFeedService>();

            // Each returned pair holds the feed in Item1 and its task in Item2, as the code below
            // reads them.
            var data = await repository.FindByTasksAsync(@event.DeletedItems);
            // ToDictionary throws if two pairs share a feed id.
            var feedTaskData = data.ToDictionary(d => d.Item1.Id);

            // Only feed ids go to the service, and only its Success entries are used below, so a
            // feed that fails to delete produces no event.
            var results = await service.DeleteAsync(feedTaskData.Keys);
            // Select is deferred, so this lambda runs only when the sequence is enumerated, and
            // again on every enumeration.
            var events = results.Success.Select(s =>
            {
                // Each successful aggregate is cast back to TaskActivityFeed so that its Id can
                // find the paired task.
                var feed = (TaskActivityFeed)s.Aggregate;
                var task = feedTaskData[feed.Id].Item2;

                return new TaskActivityFeedDeleted(feed, task);
            });

            var recorder = new EventRecorder();

            // Exactly one batch event is recorded, even when nothing was deleted and the list is
            // empty.
            recorder.Record(new MultipleTaskActivityFeedDeleted(events));

            return new DomainEventResponse(recorder);
        }
    }
}
