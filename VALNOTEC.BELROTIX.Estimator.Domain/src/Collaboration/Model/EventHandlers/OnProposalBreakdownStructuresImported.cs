/*
 * Handles a batch import of proposal breakdown structures by creating one activity feed per inner
 * import event, storing all feeds in one CreateBatch call, and recording a single
 * ProposalBreakdownStructureActivityFeedsImported event. One follower list is computed for the
 * whole batch and given to every feed. That list comes from the workflow of the first inner
 * event's proposal: step users plus the current user when the workflow is PBS-linked, otherwise
 * only the current user. Step overrides are not consulted.
 */
using VALNOTEC.BELROTIX.Estimator.Data;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructuresImported : DomainEventHandlerBase, IDomainEventHandler<ProposalBreakdownStructuresImported>
    {
        public OnProposalBreakdownStructuresImported(IServiceProvider provider) : base(provider) { }
        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructuresImported @event, IDomainContext context)
        {
            User user = context.GetDomainContext().User;
            // Only the first inner event decides the workflow, so every structure in the batch is
            // assumed to share one proposal's workflow.
            ProposalBreakdownStructureImported innerEvent = @event.InnerEvents.FirstOrDefault();
            List<Follower> followers = new List<Follower>();

            if (innerEvent != null)
            {
                Workflow.Model.Workflow workflow = await Provider.GetService<IWorkflowRepository>().FindByProposalAsync(innerEvent.PBS.Proposal);
                if (workflow.LinkType == WorkflowLinkType.PBS)
                {
                    followers.AddRange(await this.GetFollowers(workflow.Id, user));
                }
                else
                {
                    followers.Add(new Follower(user.Id, user.Name));
                }
            }
            else
            {
                followers.Add(new Follower(user.Id, user.Name));
            }

            IProposalBreakdownStructureActivityRepository repository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
            // The List constructor enumerates the Select once, so each inner event gets exactly
            // one feed with one NextId. A lazy query would create new feeds and ids on every
            // enumeration. The same followers list is passed to every Import call.
            List<ProposalBreakdownStructureActivityFeedImported> activitiesImported = new List<ProposalBreakdownStructureActivityFeedImported>(
                @event.InnerEvents.Select(e => new ProposalBreakdownStructureActivityFeedImported(
                    ProposalBreakdownStructureActivityFeed.Factory.Import(EntityId.NextId(), e.PBS, followers),
                    e.PBS)));

            // Selecting from the materialized list hands CreateBatch the same feed instances that
            // the recorded event carries.
            repository.CreateBatch(activitiesImported.Select(e => e.ActivityFeed));

            ProposalBreakdownStructureActivityFeedsImported eventImported = new ProposalBreakdownStructureActivityFeedsImported(activitiesImported);

            EventRecorder recorder = new EventRecorder();
            recorder.Record(eventImported);
            return this.GetResponse(recorder);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(EntityId workflowId, User currentUser)
        {
            IEnumerable<WorkflowStep> steps = await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflowId);
            return await this.GetNewFollowers(steps, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, User currentUser)
        {
            // Duplicates are removed before lookups, so each associated user is fetched once
            // regardless of how many steps list them.
            List<AssociatedUser> associatedUsers = steps.SelectMany(s => s.AssociatedUsers).Distinct().ToList();

            IUserRepository userRepository = Provider.GetService<IUserRepository>();

            List<Follower> followers = new List<Follower>();

            foreach (AssociatedUser associatedUser in associatedUsers)
            {
                User user = await userRepository.FindByIdAsync(associatedUser.User);
                // Users that cannot be found are skipped.
                if (user == null)
                {
                    continue;
                }
                followers.Add(new Follower(user.Id, user.Name));
            }

            // The current user is appended last when not already present, so the shared list
            // always has at least one follower.
            if (!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            return followers;
        }
    }
}
