/*
 * Places a newly created PBS into its proposal's workflow when the PBS supports estimates and that
 * workflow is linked by PBS. It adds an assignment of the PBS to the workflow's first step. If
 * that step auto-locks and the acting user holds the lock permission, it then tries to lock the
 * PBS. The response is always empty, so no events from the assignment or the lock are passed back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructureCreated : IDomainEventHandler<ProposalBreakdownStructureCreated>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructureCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureCreated @event, IDomainContext context)
        {
            if (@event.PBS.SupportsEstimates)
            {
                var workflow = await provider.GetService<IWorkflowRepository>().FindByProposalAsync(@event.PBS.Proposal);

                if (workflow.LinkType == WorkflowLinkType.PBS)
                {
                    var step = await provider.GetService<IWorkflowStepRepository>().FindByPositionAsync(workflow.Id, WorkflowStepPosition.First);

                    if (step == null)
                    {
                        // A PBS-linked workflow must have a first step; without one the handler
                        // throws before any assignment is created.
                        throw new WorkflowStepPositionNotFoundException(WorkflowStepPosition.First);
                    }

                    var stepAssignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();

                    var assignment = WorkflowStepAssignment.Factory.CreatePBS(EntityId.NextId(), @event.PBS.Id, step.Id);

                    stepAssignmentRepository.Create(assignment);

                    // Because && short-circuits, the user and role lookups only run when the step
                    // auto-locks.
                    if (step.AutoLock && await UserHasLockPermission(context.UserId))
                    {
                        var lockService = provider.GetService<ILockPBSService>();

                        // Any lock failure is swallowed, so the assignment created above stands
                        // and the handler still returns normally.
                        try
                        {
                            await lockService.LockAsync(@event.PBS);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Loads the user, then that user's security role, and returns true only if the role has an
        /// entry for the PBS lock feature whose permission set is exactly Access; entries with any
        /// other set do not count.
        /// </summary>
        private async Task<bool> UserHasLockPermission(EntityId userId)
        {
            var user = await provider.GetService<IUserRepository>().FindByIdAsync(userId);
            var role = await provider.GetService<ISecurityRoleRepository>().FindByAsync(user.SecurityRoleId);

            return role.PermissionsInfo
                       .Any(p => p.Feature == FeatureId.ProposalBreakdownStructureLock
                              && p.PermissionSet == PermissionSet.Access);
        }
    }
}
