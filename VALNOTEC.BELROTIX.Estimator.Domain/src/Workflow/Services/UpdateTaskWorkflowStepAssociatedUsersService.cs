/*
 * Sets the associated users on a workflow step override, after checking that each given user
 * exists and appears only once. The check against the repository finishes before the override is
 * changed, so a bad id leaves the override as it was.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class UpdateTaskWorkflowStepAssociatedUsersService : IUpdateTaskWorkflowStepAssociatedUsersService
    {
        private readonly IServiceProvider provider;

        public UpdateTaskWorkflowStepAssociatedUsersService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task UpdateAsync(WorkflowStepOverride stepOverride, IEnumerable<EntityId> associatedUsers)
        {
            if (stepOverride == null)
                throw new ArgumentNullException(nameof(stepOverride));
            // The users may be left null only when the override already has a due date; if both
            // are missing, the call is rejected.
            if (associatedUsers == null && stepOverride.DueDate == null)
                throw new InvalidOperationException();

            // A null list is handed to the override as null rather than as an empty list, skipping
            // the repository entirely.
            var users = associatedUsers == null ? null : await ValidateUsersAsync(associatedUsers);
            stepOverride.UpdateAssociatedUsers(users);
        }

        /// <summary>
        /// Throws UserNotFoundException for an unknown id and InvalidOperationException for an id
        /// given twice, stopping at the first problem; an empty list yields no users.
        /// </summary>
        private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> ids)
        {
            var result = new List<AssociatedUser>();
            var repository = this.provider.GetService<IUserRepository>();

            foreach (var id in ids)
            {
                var user = await repository.FindByIdAsync(id);
                if (user == null)
                    throw new UserNotFoundException(id);

                var associatedUser = new AssociatedUser(id);

                // Repeats are detected through AssociatedUser comparing by user id.
                if (result.Contains(associatedUser))
                    throw new InvalidOperationException("Associated User can't be repeated");

                result.Add(associatedUser);
            }

            return result;
        }
    }
}
