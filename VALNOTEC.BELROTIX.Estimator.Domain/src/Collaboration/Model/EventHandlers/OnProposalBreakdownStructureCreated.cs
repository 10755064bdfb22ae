/*
 * Builds the activity feed for a newly created proposal breakdown structure and stores it through
 * the activity repository. The followers depend on the workflow of the structure's proposal. If
 * that workflow is linked at the PBS level, the followers are the users tied to its steps, with
 * this structure's step overrides taking precedence, plus the current user. Otherwise the current
 * user is the only follower. Unlike the import handlers, the response wraps the feed itself, not
 * an EventRecorder.
 */
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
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
    public sealed class OnProposalBreakdownStructureCreated : DomainEventHandlerBase, IDomainEventHandler<ProposalBreakdownStructureCreated>
    {
        public OnProposalBreakdownStructureCreated(IServiceProvider provider) : base(provider) { }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureCreated @event, IDomainContext context)
        {
            User user = context.GetDomainContext().User;
            List<Follower> followers = new List<Follower>();

            // The workflow is read without a null check, so a proposal without a workflow fails on
            // the next line.
            Workflow.Model.Workflow workflow = await Provider.GetService<IWorkflowRepository>().FindByProposalAsync(@event.PBS.Proposal);
            if (workflow.LinkType == WorkflowLinkType.PBS)
            {
                followers.AddRange(await this.GetFollowers(@event.PBS.Id, workflow.Id, user));
            }
            else
            {
                followers.Add(new Follower(user.Id, user.Name));
            }

            IProposalBreakdownStructureActivityRepository repository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
            // The feed gets a fresh id from EntityId.NextId and the followers collected above.
            ProposalBreakdownStructureActivityFeed activity = ProposalBreakdownStructureActivityFeed.Factory.Create(EntityId.NextId(), @event.PBS, followers);
            repository.Create(activity);

            return this.GetResponse(activity);
        }

        /// <summary>
        /// Loads all steps of the workflow and this structure's overrides for those steps, keyed by
        /// the step each override targets. ToDictionary throws if two overrides name the same step.
        /// </summary>
        private async Task<IEnumerable<Follower>> GetFollowers(EntityId pbsId, EntityId workflowId, User currentUser)
        {
            IEnumerable<WorkflowStep> steps = await Provider.GetService<IWorkflowStepRepository>().FindAllAsync(workflowId);

            IDictionary<EntityId, WorkflowStepOverride> stepsOverrides = (await Provider.GetService<IWorkflowStepOverrideRepository>()
                .FindAllBySourceAsync(pbsId, WorkflowLinkType.PBS)).ToDictionary(s => s.Step);
            
            return await this.GetNewFollowers(steps, stepsOverrides, currentUser);
        }

        private async Task<IEnumerable<Follower>> GetNewFollowers(IEnumerable<WorkflowStep> steps, IDictionary<EntityId, WorkflowStepOverride> stepsOverrides, User currentUser)
        {
            List<AssociatedUser> associatedUsers = new List<AssociatedUser>();

            foreach (WorkflowStep step in steps)
            {
                // An override replaces a step's users only when its AssociatedUsers is non-null.
                // For example, step A has users {u1, u2} and its override lists {u3}, so only u3
                // is taken. A non-null empty list removes that step's users entirely.
                if(stepsOverrides.TryGetValue(step.Id, out WorkflowStepOverride stepOverride) && stepOverride.AssociatedUsers != null)
                {
                    associatedUsers.AddRange(stepOverride.AssociatedUsers);
                }
                else
                {
                    associatedUsers.AddRange(step.AssociatedUsers);
                }
            }

            IUserRepository userRepository = Provider.GetService<IUserRepository>();

            List<Follower> followers = new List<Follower>();

            // Distinct relies on AssociatedUser's equality, so a user tied to several steps is
            // normally looked up once.
            foreach (AssociatedUser associatedUser in associatedUsers.Distinct())
            {
                User user = await userRepository.FindByIdAsync(associatedUser.User);
                // Associated users that no longer resolve to a User are silently dropped, not
                // reported.
                if (user == null)
                {
                    continue;
                }
                followers.Add(new Follower(user.Id, user.Name));
            }

            // The current user is appended last if absent. This guarantees at least one follower
            // even when every step has no resolvable users.
            if(!followers.Any(f => f.User == currentUser.Id))
            {
                followers.Add(new Follower(currentUser.Id, currentUser.Name));
            }

            return followers;
        }
    }
}
