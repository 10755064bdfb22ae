/*
 * Moves each task in a batch to the step at the next position in its workflow, after checking once
 * that the caller may advance at all. AdvanceBatchAsync gets its repositories, the lock service
 * and the domain context from the service provider. For each entry it loads the task, its step
 * assignment, the current step and any per-task override of that step, then advances the
 * assignment. A failing entry is recorded in the result and the loop goes on, but missing overall
 * permission throws for the whole call.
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
    public sealed class BatchAdvanceTaskWorkflowStepService : IBatchAdvanceTaskWorkflowStepService
    {
        private readonly IServiceProvider provider;

        public BatchAdvanceTaskWorkflowStepService(IServiceProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            this.provider = provider;
        }

        /// <summary>
        /// Returns Success and Failed lists in input order. An empty array still runs the
        /// permission check and then returns two empty lists.
        /// </summary>
        public async Task<BatchDomainResult> AdvanceBatchAsync(
            AdvanceInnerBatchTaskStepData[] advanceData,
            VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow workflow)
        {
            if (advanceData == null) throw new ArgumentNullException(nameof(advanceData));
            if (workflow == null) throw new ArgumentNullException(nameof(workflow));

            var taskRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.ITaskRepository>();
            var assignmentRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepAssignmentRepository>();
            var stepOverrideRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepOverrideRepository>();
            var stepRepository = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.IWorkflowStepRepository>();
            var lockService = provider.GetService<VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services.ILockTaskService>();

            var context = GetContext();
            // The role is fetched once and reused for the admin, advance and auto-lock checks of
            // every entry.
            var userRole = await GetUserSecurityRole(context.User.SecurityRoleId);
            // A caller is an admin either by being one of the workflow's admin users or by holding
            // WorkflowAdmin with Access, and then needs no WorkflowAdvance permission.
            var userIsAdmin = workflow.AdminUsers.Any(a => a.User == context.UserId) || HasPermission(userRole, FeatureId.WorkflowAdmin);
            if (!userIsAdmin && !HasPermission(userRole, FeatureId.WorkflowAdvance))
                throw new UserCantAdvanceByPermissionException(advanceData.Length);

            // If the context does not implement IDomainEventRecorder, this cast throws before any
            // entry is processed.
            var domainEventRecorder = (IDomainEventRecorder) context;

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            foreach (var advance in advanceData)
            {
                // Any exception in this block, including the not-found and permission exceptions
                // below, becomes a DomainFailResult with the task id and the exception message.
                try
                {
                    var task = await taskRepository.FindByAsync(advance.Task);
                    if (task == null)
                        throw new TaskNotFoundException(advance.Task);

                    var stepAssignment = await assignmentRepository.FindBySourceIdAsync(task.Id, WorkflowLinkType.Task);
                    if (stepAssignment == null)
                        throw new WorkflowStepAssignmentNotFoundException(task.Id);

                    var currentStep = await stepRepository.FindByAsync(stepAssignment.CurrentStep);
                    if (currentStep == null)
                        throw new WorkflowStepNotFoundException(stepAssignment.CurrentStep);

                    var stepOverride = await stepOverrideRepository.FindBySourceAsync(currentStep.Id, task.Id, WorkflowLinkType.Task);
                    // An override replaces the step's associated users only when its list is
                    // non-null. With no override, or an override with no list, the step's own
                    // users apply.
                    var associatedUsers = stepOverride?.AssociatedUsers != null ? stepOverride.AssociatedUsers : currentStep.AssociatedUsers;
                    // Admin rights count only when the current step belongs to the workflow passed
                    // in. For a step of another workflow, the caller must be an associated user.
                    var isAdminForStep = userIsAdmin && currentStep.Workflow.Equals(workflow.Id);
                    if (!isAdminForStep && !associatedUsers.Any(a => a.User == context.UserId))
                        throw new UserCantAdvanceByAssociatedUserException();

                    // For example, a task whose current step is at position 3 moves to the step at
                    // position 4 of the same workflow. At the last step nothing is found and the
                    // entry fails with position 4.
                    var nextStep = await stepRepository.FindByPositionAsync(currentStep.Workflow, currentStep.Position + 1);
                    if (nextStep == null)
                        throw new WorkflowStepPositionNotFoundException(currentStep.Position + 1);

                    // The advance is applied before the lock attempt, so it stands even if locking
                    // fails.
                    stepAssignment.Advance(nextStep.Id, advance.AdvanceComment);
                    if (nextStep.AutoLock)
                    {
                        // Every failure in this block is caught and dropped, including a missing
                        // TaskLock permission. The task then still counts as advanced, but it is
                        // not locked and no lock events are recorded.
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
                    failed.Add(new DomainFailResult(advance.Task, ex.Message));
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
        /// True only for an entry of this feature whose permission set is Access.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature)
            => role.PermissionsInfo.Any(p =>
                p.Feature == feature &&
                p.PermissionSet == PermissionSet.Access);
    }

    /// <summary>
    /// Input for one task in an override batch. The constructor's advanceComment argument is
    /// exposed as OverrideComment.
    /// </summary>
    public sealed class OverrideInnerBatchTaskStepData
    {
        public OverrideInnerBatchTaskStepData(
            EntityId task,
            EntityId nextStep,
            StandardText advanceComment)
        {
            Task = task;
            NextStep = nextStep;
            OverrideComment = advanceComment;
        }

        public EntityId Task { get; }
        public EntityId NextStep { get; }
        public StandardText OverrideComment { get; }
    }
}
