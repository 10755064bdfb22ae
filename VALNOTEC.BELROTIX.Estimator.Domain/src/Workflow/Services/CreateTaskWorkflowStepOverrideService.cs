/*
 * Builds one task step override in memory after checking that any given user ids exist and are not
 * repeated. The entity is returned to the caller; this code neither stores it nor checks that the
 * step exists.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public sealed class CreateTaskWorkflowStepOverrideService : ICreateTaskWorkflowStepOverrideService
    {
        private readonly IServiceProvider provider;
        public CreateTaskWorkflowStepOverrideService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Only step and task are required; a null user list skips validation and reaches the
        /// factory as null, while an empty list gives an empty user collection.
        /// </summary>
        public async Task<WorkflowStepOverride> CreateAsync(EntityId step, EntityId task, IEnumerable<EntityId> associatedUsers = null, DateTime? dueDate = null)
        {
            if (step == null) throw new ArgumentNullException(nameof(step));
            if (task == null) throw new ArgumentNullException(nameof(task));

            IEnumerable<AssociatedUser> users = null;
            if (associatedUsers != null)
            {
                users = await ValidateUsersAsync(associatedUsers);
            }
            return WorkflowStepOverride.Factory.CreateTask(EntityId.NextId(), task, step, users, dueDate);
        }

        private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> ids)
        {
            var result = new System.Collections.Generic.List<AssociatedUser>();
            var repository = this.provider.GetService<IUserRepository>();
            foreach (var id in ids)
            {
                // Users are looked up with a null cache, unlike the batch service, which passes
                // its cached instance.
                var user = await repository.FindByIdAsync(id, null);
                if (user == null) throw new UserNotFoundException(id);
                var item = new AssociatedUser(id);
                // Repeats are rejected in order of appearance; ids A, A throw on the second A
                // after it has been looked up.
                if (result.Contains(item))
                {
                    throw new System.InvalidOperationException("Associated User can't be repeated");
                }
                result.Add(item);
            }
            return result;
        }
    }
}
