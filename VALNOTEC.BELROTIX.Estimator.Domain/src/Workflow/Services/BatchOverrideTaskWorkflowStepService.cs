/*
 * Moves each task in a batch to an explicitly named workflow step, after checking once that the
 * caller may override at all. OverrideBatchAsync follows the same route as the advance service: it
 * gets its dependencies from the service provider, works out admin status once and then processes
 * each entry independently. It checks the task's current step for the caller's rights and then
 * overrides the assignment to the requested step. A failing entry is added to the Failed list
 * without stopping the batch, while missing overall permission throws for the whole call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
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

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public sealed class BatchOverrideTaskWorkflowStepService : IBatchOverrideTaskWorkflowStepService
    {
        private readonly IServiceProvider provider;

        public BatchOverrideTaskWorkflowStepService(IServiceProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            this.provider = provider;
        }

        /// <summary>
        /// Results keep input order. An empty array still runs the permission check and then
        /// returns empty lists.
        /// </summary>
        public async Task<BatchDomainResult> OverrideBatchAsync(
            OverrideInnerBatchTaskStepData[] overrideData,
            VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow workflow)
        {
            if (overrideData == null) throw new ArgumentNullException(nameof(overrideData));
            if (workflow == null) throw new ArgumentNullException(nameof(workflow));

            var taskRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.ITaskRepository>();
            var assignmentRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepAssignmentRepository>();
            var stepOverrideRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepOverrideRepository>();
            var lockService = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services.ILockTaskService>();

            var context = GetContext();
            // The role is loaded once for the admin, override and auto-lock checks of every entry.
            var userRole = await GetUserSecurityRole(context.User.SecurityRoleId);
            // Holding WorkflowAdmin with Access, or being one of the workflow's admin users, is
            // enough without the WorkflowOverride permission.
            var userIsAdmin = workflow.AdminUsers.Any(a => a.User == context.UserId) || HasPermission(userRole, FeatureId.WorkflowAdmin);
            if (!userIsAdmin && !HasPermission(userRole, FeatureId.WorkflowOverride))
                throw new UserCantOverrideByPermissionException(overrideData.Length);

            // If the context does not implement IDomainEventRecorder, this cast throws before the
            // loop starts.
            var domainEventRecorder = (IDomainEventRecorder) context;

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            foreach (var data in overrideData)
            {
                // Not-found and permission exceptions thrown in this block become a
                // DomainFailResult with the task id and message.
                try
                {
                    var task = await taskRepository.FindByAsync(data.Task);
                    if (task == null)
                        throw new TaskNotFoundException(data.Task);

                    var stepAssignment = await assignmentRepository.FindBySourceIdAsync(task.Id, WorkflowLinkType.Task);
                    if (stepAssignment == null)
                        throw new WorkflowStepAssignmentNotFoundException(task.Id);

                    // Unlike the other repositories, the step repository is resolved again for
                    // each entry.
                    var stepRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepRepository>();
                    var currentStep = await stepRepository.FindByAsync(stepAssignment.CurrentStep);
                    if (currentStep == null)
                        throw new WorkflowStepNotFoundException(stepAssignment.CurrentStep);

                    var stepOverride = await stepOverrideRepository.FindBySourceAsync(currentStep.Id, task.Id, WorkflowLinkType.Task);
                    // The override's associated users win only when its list is non-null,
                    // otherwise the current step's users apply.
                    var associatedUsers = stepOverride?.AssociatedUsers != null ? stepOverride.AssociatedUsers : currentStep.AssociatedUsers;
                    // Admin rights apply only when the current step is in the workflow passed in.
                    // Otherwise the caller must be an associated user of that step.
                    var isAdminForStep = userIsAdmin && currentStep.Workflow.Equals(workflow.Id);
                    if (!isAdminForStep && !associatedUsers.Any(a => a.User == context.UserId))
                        throw new UserCantOverrideByAssociatedUserException();

                    // The target is looked up only by the id in the input. No position or workflow
                    // condition is applied, so any existing step can be chosen.
                    var nextStep = await stepRepository.FindByAsync(data.NextStep);
                    if (nextStep == null)
                        throw new WorkflowStepNotFoundException(data.NextStep);

                    // The override is applied before locking, so it stands even when the lock
                    // attempt fails.
                    stepAssignment.Override(nextStep.Id, data.OverrideComment);
                    if (nextStep.AutoLock)
                    {
                        // Each failure here, including a missing TaskLock permission, is
                        // swallowed. The entry still counts as a success, without a lock or lock
                        // events.
                        try
                        {
                            if (!HasPermission(userRole, FeatureId.TaskLock))
                                throw new Exception("This item is still unlocked and editable." +
                                    "To use Auto-lock in a Workflow step, your role needs permission to lock tasks.");

                            var lockEvents = (await lockService.LockAsync(task)).GetEvents();
                            foreach (var @event in lockEvents)
                                domainEventRecorder.Record(@event);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    assignmentRepository.Update(stepAssignment);

                    success.Add(new DomainSuccessResult(stepAssignment));
                }
                catch (Exception ex)
                {
                    failed.Add(new DomainFailResult(data.Task, ex.Message));
                }
            }
            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        private DomainContext GetContext() => provider
            .GetService<IDomainDispatcher>()
            .Context
            .GetDomainContext();

        private async Task<SecurityRole> GetUserSecurityRole(
            EntityId securityRole)
        {
            var securityRoleRepository = provider
                .GetService<ISecurityRoleRepository>();

            return await securityRoleRepository.FindByAsync(securityRole);
        }

        /// <summary>
        /// Requires an entry for this feature with the Access permission set.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature)
            => role.PermissionsInfo.Any(p =>
                p.Feature == feature &&
                p.PermissionSet == PermissionSet.Access);
    }

    /// <summary>
    /// Input for one task in a reject batch: the task id and the comment to record.
    /// </summary>
    public sealed class RejectInnerBatchTaskStepData
    {
        public RejectInnerBatchTaskStepData(
            EntityId task,
            StandardText rejectComment)
        {
            Task = task;
            RejectComment = rejectComment;
        }

        public EntityId Task { get; }
        public StandardText RejectComment { get; }
    }
}
