/*
 * Builds and stores the activity feed for a single imported proposal breakdown structure, using
 * Factory.Import instead of Create. Followers come from the workflow of the structure's proposal.
 * A PBS-linked workflow yields the users tied to its steps plus the current user; any other link
 * type yields only the current user. Unlike the creation handler, step overrides are not
 * consulted. The handler returns a recorded ProposalBreakdownStructureActivityFeedImported event,
 * not the feed itself.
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
    public sealed class OnProposalBreakdownStructureImported : DomainEventHandlerBase, IDomainEventHandler<ProposalBreakdownStructureImported>
    {
        public OnProposalBreakdownStructureImported(IServiceProvider provider) : base(provider) { }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureImported @event, IDomainContext context)
        {
            User user = context.GetDomainContext().User;
            List<Follower> followers = new List<Follower>();

            // No null check on the workflow; a proposal without one fails at the LinkType test.
            Workflow.Model.Workflow workflow = await Provider.GetService<IWorkflowRepository>().FindByProposalAsync(@event.PBS.Proposal);
            if (workflow.LinkType == WorkflowLinkType.PBS)
            {
                followers.AddRange(await this.GetFollowers(workflow.Id, user));
            }
            else
            {
                followers.Add(new Follower(user.Id, user.Name));
            }

            IProposalBreakdownStructureActivityRepository repository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
            ProposalBreakdownStructureActivityFeed activity = ProposalBreakdownStructureActivityFeed.Factory.Import(EntityId.NextId(), @event.PBS, followers);
            repository.Create(activity);

            // The event pairs the stored feed with the imported structure so consumers see both.
            ProposalBreakdownStructureActivityFeedImported activityFeedImported = new ProposalBreakdownStructureActivityFeedImported(activity, @event.PBS);
            EventRecorder recorder = new EventRecorder();
            recorder.Record(activityFeedImported);
            return this.GetResponse(recorder);
        }

        private async Task<IEnumerable<Follower>> GetFollowers(EntityId workflowId, User currentUser)
        {
            IEnumerable<WorkflowStep> steps = await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflowId);
            return await this.GetNewFollowers(steps, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, User currentUser)
        {
            // Flattens every step's users and removes duplicates before any lookups, so each
            // distinct associated user costs one repository call. For example, steps with users
            // {u1, u2} and {u2} give [u1, u2].
            List<AssociatedUser> associatedUsers = steps.SelectMany(s => s.AssociatedUsers).Distinct().ToList();

            IUserRepository userRepository = Provider.GetService<IUserRepository>();

            List<Follower> followers = new List<Follower>();

            foreach (AssociatedUser associatedUser in associatedUsers)
            {
                User user = await userRepository.FindByIdAsync(associatedUser.User);
                // Unresolvable users are skipped without error.
                if (user == null)
                {
                    continue;
                }
                followers.Add(new Follower(user.Id, user.Name));
            }

            // The current user is added only if missing, so the list is never empty and never
            // holds them twice.
            if (!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            return followers;
        }
    }
}
