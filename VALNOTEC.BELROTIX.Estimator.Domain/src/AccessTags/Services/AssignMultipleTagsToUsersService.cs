using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Represents a service used to assign multiple users with the same list of tags
    /// </summary>
    public sealed class AssignMultipleTagsToUsersService : IAssignMultipleTagsToUsersService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignMultipleTagsToUsersService"/> class
        /// </summary>
        /// <param name="provider">Service provider</param>
        public AssignMultipleTagsToUsersService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Assigns multiple users with the same list of tags
        /// </summary>
        /// <param name="users">Users to assign tags to</param>
        /// <param name="tags">Tags to be assigned to users</param>
        /// <returns>Updated users</returns>
        public async Task<IEnumerable<TaggableUser>> AssignAsync(IEnumerable<EntityId> users, IEnumerable<EntityId> tags)
        {
            var repository = provider.GetService<ITaggableUserRepository>();
            // All users are resolved before any change, so one unknown identifier stops the call
            // before any user is updated.
            var taggableUsers = await ResolveUsersAsync(users, provider);
            // Tags are validated before the loop, so no user is modified when a tag does not
            // exist.
            await ValidateTagsAsync(tags, provider);
            foreach (var taggable in taggableUsers)
            {
                // Replace overwrites the user's whole tag set with the given tags.
                taggable.Replace(tags);
                repository.Update(taggable);
                taggable.OnTagsUpdated();
            }
            return taggableUsers;
        }

        // Resolves users by their unique identifiers.
        private static async Task<IEnumerable<TaggableUser>> ResolveUsersAsync(IEnumerable<EntityId> ids, IServiceProvider provider)
        {
            var repository = provider.GetService<ITaggableUserRepository>();
            var users = new List<TaggableUser>();
            foreach (var id in ids)
            {
                var data = await repository.FindBySourceAsync(id);
                if (data == null) throw new UserNotFoundException(id);
                users.Add(data);
            }
            return users;
        }

        // Validates that the tags exist.
        private static async Task ValidateTagsAsync(IEnumerable<EntityId> add, IServiceProvider provider)
        {
            // An empty tag list skips the existence check, so users can be assigned an empty set
            // of tags.
            if (!add.Any()) return;
            var repository = provider.GetService<IAccessTagRepository>();
            if (!await repository.ExistsAsync(add)) throw new InvalidOperationException();
        }
    }
}
