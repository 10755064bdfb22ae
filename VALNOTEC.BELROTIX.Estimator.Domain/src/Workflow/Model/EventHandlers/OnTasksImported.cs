/*
 * Reacts to a batch of imported tasks by attaching each one to the first step of its proposal's
 * workflow, and optionally locking them. It resolves repositories and lock services from the
 * service provider on each call. It finds the workflow through the first inner event and stops
 * unless that workflow is linked to tasks. It then creates one assignment per imported task on the
 * step at position 1. The tasks are locked when that step has AutoLock and the current user's role
 * grants task-lock access.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
    public sealed class OnTasksImported : IDomainEventHandler<TasksImported>
    {
        private readonly IServiceProvider provider;

        public OnTasksImported(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TasksImported @event, IDomainContext context)
        {
            // An empty batch does no work, and only the first event's proposal is used to find the
            // workflow for the whole batch.
            TaskImported evt = @event.InnerEvents.FirstOrDefault();

            if (evt == null)
            {
                return DomainEventResponse.Empty;
            }

            IWorkflowRepository _service = provider.GetService<IWorkflowRepository>();
            Workflow workflow = await _service.FindByProposalAsync(evt.Task.Proposal);

            // Any link type other than Task leaves the imported tasks unassigned.
            if (workflow.LinkType != WorkflowLinkType.Task)
            {
                return DomainEventResponse.Empty;
            }

            IWorkflowStepRepository workflowStepRepository = provider.GetService<IWorkflowStepRepository>();
            WorkflowStep firstStep = await workflowStepRepository.FindByPositionAsync(workflow.Id, 1);

            if (firstStep == null)
            {
                // Position 1 is required; without a first step the handler throws instead of
                // creating assignments.
                throw new WorkflowStepPositionNotFoundException(1);
            }

            var assignments = new System.Collections.Generic.List<WorkflowStepAssignment>();
            foreach (TaskImported t in @event.InnerEvents)
            {
                IWorkflowStepAssignmentRepository workflowStepAssignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
                // Each assignment gets a fresh id and targets the same first step; for example,
                // three imported tasks yield three assignments on one step.
                var assignment = WorkflowStepAssignment.Factory.CreateTask(Estimator.SharedKernel.ValueObjects.EntityId.NextId(), t.Task.Id, firstStep.Id);
                workflowStepAssignmentRepository.Create(assignment);
                assignments.Add(assignment);
            }

            bool autoLock = firstStep.AutoLock;

            if (autoLock)
            {
                // The permission lookup runs only when the step asks for auto-lock, which avoids
                // the user and role queries otherwise.
                autoLock = await UserHasLockPermission(context.UserId);
            }

            if (autoLock)
            {
                var taskList = @event.InnerEvents.Select(e => e.Task).ToList();
                await LockTasks(taskList);
            }

            return DomainEventResponse.Empty;
        }

        private async Task<bool> UserHasLockPermission(EntityId userId)
        {
            IUserRepository userRepository = provider.GetService<IUserRepository>();
            User user = await userRepository.FindByIdAsync(userId);
            ISecurityRoleRepository securityRoleRepository = provider.GetService<ISecurityRoleRepository>();
            SecurityRole role = await securityRoleRepository.FindByAsync(user.SecurityRoleId);
            return role.PermissionsInfo.Any(p => p.Feature == FeatureId.TaskLock && p.PermissionSet == PermissionSet.Access);

        }

        private async Task LockTasks(System.Collections.Generic.IEnumerable<ProposalManagement.Model.Task> taskList)
        {
            // One task goes through the single-task service, and any failure there is caught and
            // ignored. Two or more go through the collection service by id, whose errors are not
            // caught here. An empty list locks nothing.
            if (taskList.Count() == 1)
            {
                var taskService = provider.GetService<ILockTaskService>();
                try
                {
                    await taskService.LockAsync(taskList.First());
                }
                catch (Exception)
                {

                }
            }
            else if (taskList.Count() > 1)
            {
                var taskService = provider.GetService<ILockTaskCollectionService>();
                await taskService.LockAsync(taskList.Select(p => p.Id).ToArray());
            }
        }

    }
}
