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
    /// Represents a service used to update the access tags of an user
    /// </summary>
    public sealed class UpdateUserTagsService : IUpdateUserTagsService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateUserTagsService"/> class
        /// </summary>
        /// <param name="provider">Service provider</param>
        public UpdateUserTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Updates the access tags of an user
        /// </summary>
        /// <param name="user">User containing the tags to update</param>
        /// <param name="tags">Tags to be assigned to the user</param>
        /// <returns>User's updated version</returns>
        public async Task<TaggableUser> UpdateAsync(User user, IEnumerable<EntityId> tags)
        {
            var repository = provider.GetService<ITaggableUserRepository>();
            // Lookup is by the source user's identifier; a user without a taggable record throws
            // InvalidOperationException.
            var taggable = await repository.FindBySourceAsync(user.Id);
            if (taggable == null) throw new InvalidOperationException();
            var userTags = taggable.Tags.Select(t => t.Tag);
            var strategy = GetStrategy(userTags, tags);
            await strategy.UpdateAsync(taggable);
            // The event depends on the resulting tags: an empty set raises a deleted event instead
            // of an updated one.
            if (taggable.Tags.Any()) taggable.OnTagsUpdated();
            else taggable.OnTagsDeleted();
            repository.Update(taggable);
            return taggable;
        }

        // Gets the strategy used to create the service's implementation.
        private IUpdateStrategy GetStrategy(IEnumerable<EntityId> userTags, IEnumerable<EntityId> tags)
        {
            // Differences are computed in both directions. For example, current [A, B] and
            // requested [B, C] give removed [A] and add [C].
            var removed = userTags.Except(tags).ToArray();
            var add = tags.Except(userTags).ToArray();
            // The clear strategy is chosen only when the user has tags, all of them are dropped
            // and none are added, such as current [A, B] with requested [].
            if (userTags.Any() && removed.Length == userTags.Count() && !add.Any())
            {
                // If no tags remains, just remove all the tags it has.
                return new RemoveTagsStrategy();
            }
            var modifications = new Modifications { Add = add, Remove = removed };
            // Every other case, including a user with no tags, goes through the add/remove
            // strategy.
            return new UpdateTagsStrategy(provider, modifications);
        }

        // Represents a pseudo-strategy used to delegate the implementation of the internall service.
        private interface IUpdateStrategy
        {
            // Updates a taggable user based on the strategy.
            Task UpdateAsync(TaggableUser taggable);
        }

        // Represents the strategy to remove all the user's tags.
        private sealed class RemoveTagsStrategy : IUpdateStrategy
        {
            // Updates all the tags of an user (clears all its tags).
            public Task UpdateAsync(TaggableUser taggable)
            {
                taggable.Clear();
                // Completes synchronously because clearing needs no lookup.
                return Task.FromResult(0);
            }
        }

        // Represents the strategy to update the user's tags.
        private sealed class UpdateTagsStrategy : IUpdateStrategy
        {
            private IServiceProvider provider;

            // Gets the tags to be used to update the tags of the user.s
            private Modifications modifications;

            /// <summary>
            /// Initializes a new instance of the <see cref="UpdateTagsStrategy"/> class
            /// </summary>
            /// <param name="provider">Service provider</param>
            /// <param name="modifications">Modifications</param>
            public UpdateTagsStrategy(IServiceProvider provider, Modifications modifications)
            {
                this.provider = provider;
                this.modifications = modifications;
            }

            /// <summary>
            /// Updates the user's tags
            /// </summary>
            /// <param name="taggable">Taggable to be updated</param>
            /// <returns>Updated taggable</returns>
            public async Task UpdateAsync(TaggableUser taggable)
            {
                // Validation runs before any removal, so a missing tag leaves the user unchanged.
                await ValidateTagsAsync(modifications.Add);
                // Removals run before additions; a tag is never in both lists because they come
                // from opposite set differences.
                foreach (var tag in modifications.Remove)
                {
                    taggable.Remove(tag);
                }
                foreach (var tag in modifications.Add)
                {
                    taggable.Add(tag);
                }
            }

            // Validates that the tags exist.
            private async Task ValidateTagsAsync(IEnumerable<EntityId> add)
            {
                // With nothing to add, the repository is not queried.
                if (!add.Any()) return;
                var repository = provider.GetService<IAccessTagRepository>();
                if (!await repository.ExistsAsync(add)) throw new InvalidOperationException();
            }
        }

        // Represents an auxiliar object used to keep tags to add or remove
        private struct Modifications
        {
            /// <summary>
            /// Tags to add to the user
            /// </summary>
            public IEnumerable<EntityId> Add;

            /// <summary>
            /// Tags to remove from the user
            /// </summary>
            public IEnumerable<EntityId> Remove;
        }
    }
}
