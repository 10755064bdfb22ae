/*
 * Assigns imported PBS records to their workflow's first step in one pass when the workflow is
 * linked by PBS. Each PBS that supports estimates gets its own new assignment. If the first step
 * auto-locks and the acting user has lock permission, the same PBS records are then locked. The
 * workflow is found through the first inner event only, and the handler always returns an empty
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructuresImported : IDomainEventHandler<ProposalBreakdownStructuresImported>
    {
        private readonly IServiceProvider provider;

        public OnProposalBreakdownStructuresImported(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructuresImported @event, IDomainContext context)
        {
            // The first inner event's proposal stands for the whole batch, so every inner event is
            // treated as belonging to that one proposal's workflow.
            var firstEvent = @event.InnerEvents.FirstOrDefault();
            if (firstEvent != null)
            {
                var workflow = await provider.GetService<IWorkflowRepository>().FindByProposalAsync(firstEvent.PBS.Proposal);

                if (workflow.LinkType == WorkflowLinkType.PBS)
                {
                    // The first step is fetched, and its absence throws, even when no imported PBS
                    // supports estimates.
                    var step = await provider.GetService<IWorkflowStepRepository>().FindByPositionAsync(workflow.Id, WorkflowStepPosition.First);

                    if (step == null)
                    {
                        throw new WorkflowStepPositionNotFoundException(WorkflowStepPosition.First);
                    }

                    var stepAssignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();

                    var assignments = new List<WorkflowStepAssignment>();

                    foreach (var @item in @event.InnerEvents)
                    {
                        if (item.PBS.SupportsEstimates)
                        {
                            var assignment = WorkflowStepAssignment.Factory.CreatePBS(EntityId.NextId(), item.PBS.Id, step.Id);

                            stepAssignmentRepository.Create(assignment);
                            assignments.Add(assignment);
                        }
                    }

                    // Example: three imported PBS records of which two support estimates give two
                    // assignments and, if locking applies, one collection lock over those two ids.
                    if (step.AutoLock && await UserHasLockPermission(context.UserId))
                    {
                        var pbsList = @event.InnerEvents.Select(e => e.PBS)
                                                    .Where(p => p.SupportsEstimates)
                                                    .ToList();

                        await LockPBS(pbsList);
                    }
                }
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// True only if the user's security role has an entry with Access on the PBS lock feature.
        /// </summary>
        private async Task<bool> UserHasLockPermission(EntityId userId)
        {
            var user = await provider.GetService<IUserRepository>().FindByIdAsync(userId);
            var role = await provider.GetService<ISecurityRoleRepository>().FindByAsync(user.SecurityRoleId);

            return role.PermissionsInfo
                       .Any(p => p.Feature == FeatureId.ProposalBreakdownStructureLock
                              && p.PermissionSet == PermissionSet.Access);
        }

        /// <summary>
        /// Picks the lock path by count. One PBS goes to the single lock service, with any
        /// exception swallowed. More than one goes to the collection service by id, with exceptions
        /// left to propagate. An empty list locks nothing.
        /// </summary>
        private async Task LockPBS(IEnumerable<ProposalBreakdownStructure> pbsList)
        {
            if (pbsList.Count() == 1)
            {
                var service = provider.GetService<ILockPBSService>();
                try
                {
                    await service.LockAsync(pbsList.First());
                }
                catch (Exception)
                {
                }
            }
            else if (pbsList.Count() > 0)
            {
                await provider.GetService<ILockPBSCollectionService>().LockAsync(pbsList.Select(p => p.Id).ToArray());
            }
        }
    }
}
