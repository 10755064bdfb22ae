/*
 * Gathers, for each given breakdown item, the locks that a fixed list of resolvers finds for it,
 * among them task, resource alias and resource estimate locks. Each resolver runs one query for
 * all item ids at once, and its per-item results are added into one shared collection.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public sealed class ResolveRelatedPBSAggregatesService : BaseContextProvider, IResolveRelatedPBSAggregatesService
    {
        /// <summary>
        /// The resolvers run one after another in this order, each awaited before the next starts,
        /// because they all use the same context.
        /// </summary>
        private static readonly IRelatedAggregateResolver[] Resolvers =
        {
            new TaskByPBSResolver(),
            new ResourceAliasByPBSResolver(),
            new ResourceEstimateByPBSResolver(),
            new TripByPBSResolver(),
            new TravelEstimateByPBSResolver()
        };

        public ResolveRelatedPBSAggregatesService(EstimatorDatabaseContext context)
            :base(context)
        {
        }

        public async Task<RelatedAggregateCollection> ResolveAsync(params ProposalBreakdownStructure[] collection)
        {
            RelatedAggregateCollection result = new RelatedAggregateCollection();
            var ids = collection.Select(p => p.Id).ToArray();

            foreach (var resolver in Resolvers)
            {
                var rawRelatedResult = await resolver.ResolveAsync(Context, ids);
                // Each item id is passed to Add once per resolver, so every id is added five times
                // in all.
                foreach (var container in ids)
                {
                    result.Add(container, rawRelatedResult.GetLocksFrom(container));
                }
            }
            
            return result;
        }
    }
}
