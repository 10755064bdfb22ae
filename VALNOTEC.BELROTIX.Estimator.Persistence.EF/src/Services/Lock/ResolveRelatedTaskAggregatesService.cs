/*
 * Gathers, for each given task, the locks found by a fixed list of four resolvers. Each resolver
 * queries for all task ids together and is awaited before the next one runs on the shared context.
 * Its per-task result is then added to one collection keyed by task id.
 */
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
    public class ResolveRelatedTaskAggregatesService: BaseContextProvider, IResolveRelatedTaskAggregatesService
    {
        private static IRelatedAggregateResolver[] Resolvers =
        {
            new ResourceAliasResolver()
            ,new ResourceEstimateResolver()
            ,new TripResolver()
            ,new TravelEstimateResolver()
        };

        public ResolveRelatedTaskAggregatesService(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Task&lt;...&gt; in the return type is the generic System.Threading.Tasks type, because
        /// the alias above names only the non-generic domain Task; the params array holds domain
        /// tasks.
        /// </summary>
        public async Task<RelatedAggregateCollection> ResolveAsync(params Task[] collection)
        {
            RelatedAggregateCollection result = new RelatedAggregateCollection();
            var ids = collection.Select(p => p.Id).ToArray();

            foreach (var resolver in Resolvers)
            {
                var rawRelatedResult = await resolver.ResolveAsync(Context, ids);
                // Each task id is passed to Add once per resolver, four times in all.
                foreach (var container in ids)
                {
                    result.Add(container, rawRelatedResult.GetLocksFrom(container));
                }
            }
            
            return result;
        }
    }
}
