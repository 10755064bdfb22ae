/*
 * Decides whether the current user may import a PBS by checking that the user shares at least one
 * tag with the tags resolved for that PBS. The user id comes from the domain dispatcher's context.
 * A user with no taggable record is refused rather than treated as untagged.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Verify if can import a pbs
    /// </summary>
    public sealed class VerifyCanImportPBSService : IVerifyCanImportPBSService
    {
        private readonly IServiceProvider provider;

        public VerifyCanImportPBSService(IServiceProvider provider)
        {
            this.provider = provider;
        }
     
        /// <inheritdoc/>
        public async Task<bool> VerifyAsync(ProposalBreakdownStructure pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            var repository = provider.GetService<ITaggableComponentRepository>();

            var pbsTags = await repository.ResolvePBSTagsAsync(pbs);

            var dispatcher = provider.GetService<IDomainDispatcher>();

            var ctx = dispatcher.Context;
            var userRepository = provider.GetService<ITaggableUserRepository>();
            var user = await userRepository.FindBySourceAsync(ctx.UserId);
            if (user == null)
            {
                return false;
            }

            var userTags = user.Tags.Select(t => t.Tag);

            // An empty intersection yields false, which includes a PBS that resolves to no tags at
            // all.
            var matchTags = pbsTags.Intersect(userTags);

            return matchTags.Any();
        }
    }
}
