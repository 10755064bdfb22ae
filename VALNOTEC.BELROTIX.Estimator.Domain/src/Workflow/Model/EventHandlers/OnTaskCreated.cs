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
    /// <summary>
    /// An event handler for the TaskCreated event.
    /// </summary>
    public sealed class OnTaskCreated : IDomainEventHandler<TaskCreated>
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTaskCreated"/> type.
        /// </summary>
        /// <param name="provider">The application service provider</param>
        public OnTaskCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Executes the actions related to the TaskCreated event.
        /// </summary>
        /// <param name="event">The event received as true notification</param>
        /// <param name="context">The context on which the event was performed</param>
        public async Task<DomainEventResponse> HandleAsync(TaskCreated @event, IDomainContext context)
        {
            var workflowRepository = provider.GetService<IWorkflowRepository>();
            var workflow = await workflowRepository.FindByProposalAsync(@event.Task.Proposal);

            // Only task-linked workflows place each new task on a step; other link types leave the
            // task without an assignment.
            if (workflow.LinkType == WorkflowLinkType.Task)
            {
                var stepRepository = provider.GetService<IWorkflowStepRepository>();
                // A new task always starts at the step in position 1 of the workflow.
                var currentStep = await stepRepository.FindByPositionAsync(workflow.Id, 1);

                // A task-linked workflow with no first step is an invalid state, so the handler
                // throws rather than leave the task unassigned.
                if (currentStep == null)
                {
                    throw new WorkflowStepPositionNotFoundException(1);
                }

                var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
                var assignment = WorkflowStepAssignment.Factory.CreateTask(EntityId.NextId(), @event.Task.Id, currentStep.Id);

                assignmentRepository.Create(assignment);

                // The lock is tried only when the first step asks for auto-lock and the creating
                // user holds the TaskLock access permission; the assignment above is kept either
                // way.
                var lockEnabled = currentStep.AutoLock && await UserHasLockPermission(context.UserId);

                if (lockEnabled)
                {
                    var lockService = provider.GetService<ILockTaskService>();

                    try
                    {
                        // A failed lock must not undo task creation, so any exception is swallowed
                        // here.
                        await lockService.LockAsync(@event.Task);
                    }
                    catch (Exception)
                    {
                        // Failed to lock the task for whatever unknown
                        // error raised at the lock services. Forget it 
                        // as the lock will be acquired when user decides
                        // to do an activity.
                    }
                }
            }

            return DomainEventResponse.Empty;
        }

        /// <summary>
        /// True only if the user's security role grants Access on the TaskLock feature; a missing
        /// user or role throws instead of returning false.
        /// </summary>
        private async Task<bool> UserHasLockPermission(EntityId userId)
        {
            var userRepository = provider.GetService<IUserRepository>();
            var user = await userRepository.FindByIdAsync(userId);

            var roleRepository = provider.GetService<ISecurityRoleRepository>();
            var role = await roleRepository.FindByAsync(user.SecurityRoleId);

            return role.PermissionsInfo
                .Any(p => p.Feature == FeatureId.TaskLock && 
                          p.PermissionSet == PermissionSet.Access);
        }
    }
}
