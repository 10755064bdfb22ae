/*
 * Handles one imported task by creating its activity feed with an initial follower list and
 * publishing a feed-imported event. HandleAsync reads the importing user from the domain context
 * and looks up the workflow of the task's proposal. For a task-linked workflow, GetFollowers and
 * GetNewFollowers build followers from the associated users of every step; otherwise the importing
 * user is the only follower. The new feed goes to the task activity repository before the
 * TaskActivityFeedImported event is recorded and returned through the base class's GetResponse.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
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
    public sealed class OnTaskImported : DomainEventHandlerBase, IDomainEventHandler<TaskImported>
    {
        public OnTaskImported(IServiceProvider provider) : base(provider)
        { }

        public async Task<DomainEventResponse> HandleAsync(TaskImported @event, IDomainContext context)
        {
            var ctx = ContextHelpers.GetDomainContext(context);
            var user = ctx.User;
            var followers = new List<Follower>();

            var repository = Provider.GetService<IWorkflowRepository>();
            var wf = await repository.FindByProposalAsync(@event.Task.Proposal);
            // Like the batch handler, this adds workflow step users only when the workflow is
            // linked to tasks; every other link type gives the importing user alone.
            if (wf.LinkType == WorkflowLinkType.Task)
            {
                followers.AddRange(await GetFollowers(wf.Id, user));
            }
            else
            {
                followers.Add(new Follower(user.Id, user.Name));
            }

            var feedRepository = Provider.GetService<ITaskActivityRepository>();
            // The feed gets a freshly generated id here, and the same feed object is both
            // persisted and carried by the event below, so both share that id.
            var feed = TaskActivityFeed.Factory.Import(EntityId.NextId(), @event.Task, followers);
            feedRepository.Create(feed);

            var factory = new TaskActivityFeedImported(feed, @event.Task);

            var recorder = new EventRecorder();
            recorder.Record(factory);
            return GetResponse(recorder);
        }

        /// <summary>
        /// Loads all steps of the workflow and turns their associated users into followers, with
        /// the current user always among them.
        /// </summary>
        private async Task<IEnumerable<Follower>> GetFollowers(EntityId workflowId, User currentUser)
        {
            var steps = await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflowId);
            return await GetNewFollowers(steps, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, User currentUser)
        {
            // Flattens the users of all steps into one list and drops repeated associations, so
            // each distinct association costs one user lookup.
            var associatedUsers = (from s in steps
                                   from au in s.AssociatedUsers
                                   select au).Distinct().ToList();
            var repository = Provider.GetService<IUserRepository>();
            var followers = new List<Follower>();
            foreach (var associatedUser in associatedUsers)
            {
                var user = await repository.FindByIdAsync(associatedUser.User);
                // A user id that finds no user is skipped, and the import carries on.
                if (user == null)
                {
                    continue;
                }
                followers.Add(new Follower(user.Id, user.Name));
            }
            // Appends the importer only when no follower already has that id. For example, step
            // users A and B with importer B give A, B; importer C gives A, B, C.
            if (!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }
            return followers;
        }
    }
}
