/*
 * Maps a component type to a new resolver strategy instance built on the given provider.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public static class TaggableTagResolverStrategyFactory
    {
        /// <summary>
        /// Proposal and ProposalTemplate share the proposal strategy, and PBS and Task each get
        /// their own. Any other type throws NotImplementedException, and every call creates a fresh
        /// instance.
        /// </summary>
        public static ITaggableTagResolverStrategy GetStrategy(ComponentType type, IServiceProvider provider)
        {
            if (type == ComponentType.Proposal || type == ComponentType.ProposalTemplate)
            {
                return new TaggableProposalTagResolverStrategy(provider);
            }

            if (type == ComponentType.PBS)
            {
                return new TaggablePBSTagResolverStrategy(provider);
            }

            if (type == ComponentType.Task)
            {
                return new TaggableTaskTagResolverStrategy(provider);
            }

            throw new NotImplementedException();
        }
    }
}
