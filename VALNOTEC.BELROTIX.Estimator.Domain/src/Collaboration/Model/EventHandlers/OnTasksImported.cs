/*
 * Handles a batch of imported tasks by creating one activity feed per task, all sharing a single
 * follower list, and publishing one aggregate feeds-imported event. The follower list is computed
 * once. It holds the importing user from the domain context and, when the workflow of the first
 * inner event's proposal is linked to tasks, the resolved users of all its steps. Each inner task
 * then gets a new feed with a fresh id, the feeds are persisted in one batch, and their
 * TaskActivityFeedImported wrappers are recorded together as TaskActivityFeedsImported.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnTasksImported : DomainEventHandlerBase, IDomainEventHandler<TasksImported>
    {
        public OnTasksImported(IServiceProvider provider) : base(provider)
        { }

        public async Task<DomainEventResponse> HandleAsync(TasksImported @event, IDomainContext context)
        {
            var ctx = ContextHelpers.GetDomainContext(context);
            var user = ctx.User;
            // Only the first inner event decides which workflow is consulted, and the followers
            // computed here are applied to every task in the batch.
            var first = @event.InnerEvents.FirstOrDefault();
            var followers = new List<Follower>();
            if (first != null)
            {
                var repository = Provider.GetService<IWorkflowRepository>();
                var wf = await repository.FindByProposalAsync(first.Task.Proposal);
                // Workflow step users are added as followers only for a workflow linked to tasks; any other
                // link type leaves the importing user as the sole follower.
                if (wf.LinkType == WorkflowLinkType.Task)
                {
                    followers.AddRange(await GetFollowers(wf.Id, user));
                }
                else
                {
                    followers.Add(new Follower(user.Id, user.Name));
                }
            }
            else
            {
                // With no inner events the importer is still set as follower, but no feeds are
                // created and the recorded event carries an empty list.
                followers.Add(new Follower(user.Id, user.Name));
            }
            var feedRepository = Provider.GetService<ITaskActivityRepository>();
            // Materialising into a list makes each feed and its id exist exactly once, and the
            // same objects go to CreateBatch and to the aggregate event. Re-enumerating the query
            // would instead create new feeds with new ids.
            var tasksFeeds = new List<TaskActivityFeedImported>(
                from e in @event.InnerEvents
                select new TaskActivityFeedImported(
                    TaskActivityFeed.Factory.Import(EntityId.NextId(), e.Task, followers)
                , e.Task));
            feedRepository.CreateBatch(from d in tasksFeeds
                                       select d.ActivityFeed);

            var activityImported = new TaskActivityFeedsImported(tasksFeeds);
            var recorder = new EventRecorder();
            recorder.Record(activityImported);
            return GetResponse(recorder);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(EntityId workflowId, User currentUser)
        {
            var associations = await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflowId);
            return await GetNewFollowers(associations, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, User currentUser)
        {
            var associatedUsers = (from s in steps
                                   from au in s.AssociatedUsers
                                   select au).Distinct().ToList();
            var repository = Provider.GetService<IUserRepository>();
            var followers = new List<Follower>();
            foreach (var associatedUser in associatedUsers)
            {
                // A user id that finds no user is skipped.
                var user = await repository.FindByIdAsync(associatedUser.User);
                if (user == null)
                {
                    continue;
                }
                followers.Add(new Follower(user.Id, user.Name));
            }
            // The importer is added only if not already among the step users. With step users A
            // and B and importer A, the list stays A, B.
            if (!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }
            return followers;
        }
    }
}
