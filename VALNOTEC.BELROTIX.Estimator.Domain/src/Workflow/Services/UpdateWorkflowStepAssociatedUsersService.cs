/*
 * Replaces the associated users of a workflow step after checking each given id. Every id must
 * belong to an existing user and may appear only once. Validation runs to completion before the
 * step is updated, so any error leaves the step unchanged.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class UpdateWorkflowStepAssociatedUsersService : IUpdateWorkflowStepAssociatedUsersService
    {
        private readonly IServiceProvider provider;

        public UpdateWorkflowStepAssociatedUsersService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task UpdateAsync(WorkflowStep step, EntityId[] associatedUsers)
        {
            if (step == null)
                throw new ArgumentNullException(nameof(step));
            // A null array is rejected, while an empty array passes validation and hands the step
            // an empty user list.
            if (associatedUsers == null)
                throw new ArgumentNullException(nameof(associatedUsers));

            IEnumerable<AssociatedUser> users = await ValidateUsersAsync(associatedUsers);

            step.Update(users);
        }

        /// <summary>
        /// Throws UserNotFoundException for the first unknown id and InvalidOperationException for
        /// the first repeated id, whichever the loop reaches first.
        /// </summary>
        private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> associatedUsers)
        {
            IUserRepository userRepository = this.provider.GetService<IUserRepository>();
            List<AssociatedUser> result = new List<AssociatedUser>();

            foreach (var associatedUser in associatedUsers)
            {
                User user = await userRepository.FindByIdAsync(associatedUser);

                if (user == null)
                    throw new UserNotFoundException(associatedUser);

                AssociatedUser newAssociatedUser = new AssociatedUser(associatedUser);

                // Repeats are found through AssociatedUser comparing by user id, e.g. ids A, B, A
                // fail on the third entry.
                if (result.Contains(newAssociatedUser))
                    throw new InvalidOperationException("Associated User can't be repeated");

                result.Add(newAssociatedUser);
            }

            return result;
        }
    }

}
