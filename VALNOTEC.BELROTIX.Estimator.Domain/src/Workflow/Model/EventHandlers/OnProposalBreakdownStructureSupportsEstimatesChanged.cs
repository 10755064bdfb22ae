/*
 * Keeps a PBS's workflow assignment in step with its SupportsEstimates flag when the proposal's
 * workflow is linked by PBS. When the flag turns on, it assigns the PBS to the workflow's first
 * step and may auto-lock it. In that case it returns the assignment and any lock recorder as event
 * sources. When the flag turns off, it deletes the PBS's existing assignment and all of its step
 * overrides. Workflows linked in any other way are left untouched.
 */
using System;
using System.Collections.Generic;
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
    public sealed class OnProposalBreakdownStructureSupportsEstimatesChanged : IDomainEventHandler<ProposalBreakdownStructureSupportsEstimatesChanged>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructureSupportsEstimatesChanged(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureSupportsEstimatesChanged @event, IDomainContext context)
        {
            var workflow = await provider.GetService<IWorkflowRepository>().FindByProposalAsync(@event.PBS.Proposal);

            if (workflow.LinkType == WorkflowLinkType.PBS)
            {
                var stepAssignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();

                if (@event.PBS.SupportsEstimates)
                {
                    var step = await provider.GetService<IWorkflowStepRepository>().FindByPositionAsync(workflow.Id, WorkflowStepPosition.First);

                    if (step == null)
                    {
                        throw new WorkflowStepPositionNotFoundException(WorkflowStepPosition.First);
                    }

                    var assignment = WorkflowStepAssignment.Factory.CreatePBS(EntityId.NextId(), @event.PBS.Id, step.Id);

                    stepAssignmentRepository.Create(assignment);

                    // The assignment is passed back as an event recorder, alongside the lock
                    // service's recorder if locking succeeds.
                    var recorders = new List<IDomainEventRecorder>();

                    recorders.Add(assignment);

                    if (step.AutoLock && await UserHasLockPermission(context.UserId))
                    {
                        var lockService = provider.GetService<ILockPBSService>();

                        try
                        {
                            var eventRecorder = await lockService.LockAsync(@event.PBS);
                            // Only reached if LockAsync succeeds; on failure the exception is
                            // swallowed and the response carries just the assignment.
                            recorders.Add(eventRecorder);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    return new DomainEventResponse(recorders);
                }

                // Turning the flag off requires an existing PBS assignment; if none is found, the
                // handler throws and nothing is deleted.
                var assignmentToDelete = await stepAssignmentRepository.FindBySourceIdAsync(@event.PBS.Id, WorkflowLinkType.PBS);

                if (assignmentToDelete == null)
                {
                    throw new WorkflowStepAssignmentNotFoundException(@event.PBS.Id);
                }

                var stepOverrideRepostory = provider.GetService<IWorkflowStepOverrideRepository>();

                // Overrides are fetched before the assignment is deleted. The assignment is then
                // removed through the synchronous Delete and the overrides through the awaited
                // DeleteAsync.
                var stepOverrideRecords = await stepOverrideRepostory.FindAllBySourceAsync(@event.PBS.Id, WorkflowLinkType.PBS);

                stepAssignmentRepository.Delete(new[] { assignmentToDelete });
                await stepOverrideRepostory.DeleteAsync(stepOverrideRecords);
            }

            // Both the off branch and workflows not linked by PBS end here with an empty response.
            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// Same check as at creation: true only when the user's role grants Access on the PBS lock
        /// feature.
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
