/*
 * Replaces a workflow's admin users after confirming that each given user id exists. All ids are
 * looked up before the workflow is touched, so one unknown id throws and leaves the admins
 * unchanged.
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

    public sealed class UpdateWorkflowAdminsService : IUpdateWorkflowAdminsService
    {
        private readonly IServiceProvider provider;

        public UpdateWorkflowAdminsService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task UpdateAsync(Model.Workflow workflow, IEnumerable<EntityId> adminUsers)
        {
            if (workflow == null)
                throw new ArgumentNullException(nameof(workflow));
            // A null list is rejected, but an empty one passes and hands the workflow no admins.
            if (adminUsers == null)
                throw new ArgumentNullException(nameof(adminUsers));

            var users = await ValidateUsersAsync(adminUsers);
            workflow.UpdateUsers(users);
        }

        /// <summary>
        /// Unlike the associated-user validators, repeated ids are not rejected here, so an id
        /// given twice yields two admins.
        /// </summary>
        private async Task<IEnumerable<WorkflowAdmin>> ValidateUsersAsync(IEnumerable<EntityId> ids)
        {
            IUserRepository repository = this.provider.GetService<IUserRepository>();
            List<WorkflowAdmin> users = new List<WorkflowAdmin>();

            foreach (var id in ids)
            {
                User user = await repository.FindByIdAsync(id);

                if (user == null)
                    throw new UserNotFoundException(id);

                // The admin is built from the id of the stored user that was found, not from the
                // id as passed in.
                users.Add(new WorkflowAdmin(user.Id));
            }

            return users;
        }
    }

}
