/*
 * Rejects a batch of tasks, moving each task's workflow step assignment back one position and
 * returning a success or failure entry per task instead of stopping at the first error. Reject
 * permission is decided once for the whole batch from the caller's security role and the
 * workflow's admin list. For each task the code loads the step assignment, the current step and
 * any task-specific step override, which decides whose association a non-admin needs. When the
 * step moved to has auto-lock, a lock is attempted and its events are recorded on the shared
 * domain context.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public sealed class BatchRejectTaskWorkflowStepService : IBatchRejectTaskWorkflowStepService
    {
        private readonly IServiceProvider provider;

        public BatchRejectTaskWorkflowStepService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> RejectBatchAsync(RejectInnerBatchTaskStepData[] rejectData, Model.Workflow workflow)
        {
            if (rejectData == null) throw new ArgumentNullException(nameof(rejectData));
            if (workflow == null) throw new ArgumentNullException(nameof(workflow));

            var taskRepository = provider.GetService<ITaskRepository>();
            var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
            var stepOverrideRepository = provider.GetService<IWorkflowStepOverrideRepository>();
            var lockService = provider.GetService<ILockTaskService>();
            var context = this.GetContext();
            var userRole = await GetUserSecurityRole(context.User.SecurityRoleId);
            // The caller counts as admin when listed in the workflow's admin users or when the
            // role grants WorkflowAdmin access.
            var userIsAdmin = workflow.AdminUsers.Any(a => a.User == context.UserId) || HasPermission(userRole,FeatureId.WorkflowAdmin);
            // This check throws out of the method before any task is processed, so a caller
            // lacking permission gets no per-task results.
            if (!userIsAdmin && !HasPermission(userRole, FeatureId.WorkflowReject))
                throw new UserCantRejectByPermissionException(rejectData.Length);

            // The domain context doubles as the event recorder, so lock events land on the same
            // context as the rest of the request.
            IDomainEventRecorder domainEventRecorder = context;

            var success = new System.Collections.Generic.List<DomainSuccessResult>();
            var failed = new System.Collections.Generic.List<DomainFailResult>();
            foreach (var data in rejectData)
            {
                // Each task gets its own try, so any exception becomes a DomainFailResult carrying
                // its message and the loop goes on; earlier tasks keep their updates.
                try
                {
                    var task = await taskRepository.FindByAsync(data.Task);
                    if (task == null) throw new TaskNotFoundException(data.Task);

                    var stepAssignment = await assignmentRepository.FindBySourceIdAsync(task.Id, Data.Workflow.WorkflowLinkType.Task);
                    if (stepAssignment == null) throw new WorkflowStepAssignmentNotFoundException(task.Id);

                    var stepRepository = provider.GetService<IWorkflowStepRepository>();
                    var currentStep = await stepRepository.FindByAsync(stepAssignment.CurrentStep);
                    if (currentStep == null) throw new WorkflowStepNotFoundException(stepAssignment.CurrentStep);
                    // The first step has no earlier step to return to, so its tasks always fail; a
                    // task at position 3 would go back to position 2.
                    if (currentStep.Position == 1) throw new System.InvalidOperationException("Step in position 1 can't be rejected");

                    var workflowOverride = await stepOverrideRepository.FindBySourceAsync(currentStep.Id, task.Id, Data.Workflow.WorkflowLinkType.Task);

                    // An override replaces the step's users only when its user list is non-null;
                    // an override with null users falls back to the step's own users.
                    var associatedUsers = workflowOverride?.AssociatedUsers != null ?
                        workflowOverride.AssociatedUsers : currentStep.AssociatedUsers;
                    // Admins can reject any task of this workflow, but other users must be
                    // associated with the step the task is currently on.
                    var isAdminForStep = userIsAdmin && currentStep.Workflow.Equals(workflow.Id);
                    // An admin of the passed workflow whose task sits on a step of another
                    // workflow still needs to be associated with that step.
                    if (!isAdminForStep)
                    {
                        if (!associatedUsers.Any(a => a.User == context.UserId))
                            throw new UserCantRejectByAssociatedUserException();
                    }

                    // The earlier step is looked up by position within the current step's own
                    // workflow; a gap in positions makes this task fail.
                    var previousStep = await stepRepository.FindByPositionAsync(currentStep.Workflow, currentStep.Position - 1);
                    if (previousStep == null) throw new WorkflowStepPositionNotFoundException(currentStep.Position - 1);
                    // Reject runs before the lock attempt, so the assignment points at the earlier
                    // step whatever happens with the lock.
                    stepAssignment.Reject(previousStep.Id, data.RejectComment);
                    if (previousStep.AutoLock)
                    {
                        // Locking is best effort: a missing TaskLock permission or a failing
                        // LockAsync is caught here, the task still counts as a success, and no
                        // lock events are recorded.
                        try
                        {
                            if (!HasPermission(userRole, FeatureId.TaskLock))
                                throw new Exception("This item is still unlocked and editable.To use Auto-lock in a Workflow step, your role needs permission to lock tasks.");
                            var result = await lockService.LockAsync(task);
                            foreach (var lockEvent in result.GetEvents())
                            {
                                domainEventRecorder.Record(lockEvent);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    assignmentRepository.Update(stepAssignment);
                    // The success entry carries the updated assignment.
                    success.Add(new DomainSuccessResult(stepAssignment, null));
                }
                catch (Exception ex)
                {
                    failed.Add(new DomainFailResult(data.Task, ex.Message));
                }
            }



            return new BatchDomainResult() { Success = success, Failed = failed };
        }

        private Context.DomainContext GetContext()
        {
            return this.provider.GetService<IDomainDispatcher>().Context.GetDomainContext();
        }

        private async Task<SecurityRole> GetUserSecurityRole(EntityId securityRole)
        {
            var securityRoleRepository = this.provider.GetService<ISecurityRoleRepository>();
            return await securityRoleRepository.FindByAsync(securityRole);
        }

        /// <summary>
        /// Only a permission entry for the feature whose set is Access counts; other permission
        /// sets on the same feature do not grant it.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature) =>
            role.PermissionsInfo.Any(p => p.Feature == feature && p.PermissionSet == PermissionSet.Access);
    }
}
