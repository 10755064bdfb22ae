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
    /// Represents the service used to assign multiple users to multiple tags
    /// </summary>
    public sealed class AssignMultipleUsersToTagsService : IAssignMultipleUsersToTagsService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignMultipleUsersToTagsService"/> class
        /// </summary>
        /// <param name="provider">Service provider</param>
        public AssignMultipleUsersToTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Assigns users to tags
        /// </summary>
        /// <param name="tags">Tags to be assigned to users</param>
        /// <param name="users">Users to assign tags to</param>
        /// <returns>Updated users</returns>
        public async Task<IEnumerable<TaggableUser>> AssignAsync(IEnumerable<EntityId> tags, IEnumerable<EntityId> users)
        {
            if (tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }
            // An empty tag list is rejected here, unlike the multiple-tags service, which accepts
            // it.
            if (!tags.Any())
            {
                throw new ArgumentOutOfRangeException(nameof(tags));
            }
            // Tags are checked before any user is loaded or changed.
            await ValidateTagsAsync(tags, provider);
            var repository = provider.GetService<ITaggableUserRepository>();
            var taggableUsers = await ResolveUsersAsync(users, provider);
            // Users already holding these tags but not in the requested list lose them; users in
            // the list are excluded so they are not stripped and then re-tagged.
            var taggableUsersWithSameTags = (await ResolveUsersWithTagsAsync(tags, provider)).Except(taggableUsers).ToArray();
            foreach (var taggable in taggableUsersWithSameTags)
            {
                // Every requested tag is removed from these users, leaving any other tags they
                // hold.
                foreach (var tag in tags)
                {
                    taggable.Remove(tag);
                }
                repository.Update(taggable);
                taggable.OnTagsUpdated();
            }
            foreach (var taggable in taggableUsers)
            {
                taggable.Replace(tags);
                repository.Update(taggable);
                taggable.OnTagsUpdated();
            }
            // Both the newly assigned users and the users who lost the tags are returned, so their
            // events can be published.
            return taggableUsers.Concat(taggableUsersWithSameTags);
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

        // Resolves all the users that exactly match the provided tags.
        private static async Task<IEnumerable<TaggableUser>> ResolveUsersWithTagsAsync(IEnumerable<EntityId> tags, IServiceProvider provider)
        {
            return await provider.GetService<ITaggableUserRepository>().FindByTagsAsync(tags);
        }

        // Validates that the tags exist.
        private static async Task ValidateTagsAsync(IEnumerable<EntityId> add, IServiceProvider provider)
        {
            var repository = provider.GetService<IAccessTagRepository>();
            if (!await repository.ExistsAsync(add)) throw new InvalidOperationException();
        }
    }
}
