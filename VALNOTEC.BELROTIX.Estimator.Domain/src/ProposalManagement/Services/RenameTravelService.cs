using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Renames a travel item only when no other travel in its proposal breakdown structure already
    /// holds the new name.
    /// </summary>
    public sealed class RenameTravelService : IRenameTravelService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Create a new instance of <see cref="RenameTravelService"/> type.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// provider is null.
        /// </exception>
        public RenameTravelService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Rename Travel instance.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// travel was null.
        /// StandardName was null.
        /// </exception>
        /// <exception cref="DuplicatedTravelException">
        /// The Travel was duplicated.
        /// </exception>
        public async Task RenameAsync(Travel travel, StandardName name)
        {
            if (travel == null)
            {
                throw new ArgumentNullException(nameof(travel));
            }

            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Keeping the same name skips the repository lookup, so the item is never reported as
            // a duplicate of itself.
            if (travel.Name == name)
            {
                return;
            }

            // The repository is resolved on every call rather than in the constructor, so each
            // rename gets whatever instance the provider hands out at that moment.
            var repository = provider.GetService<ITravelRepository>();
            // The name is not changed until this check passes, so a duplicate leaves the travel
            // with its old name.
            if (await repository.ExistsAsync(travel.ProposalBreakdownStructure, name))
            {
                throw new DuplicatedTravelException(name);
            }

            //rename travel
            travel.Rename(name);
        }
    }
}
