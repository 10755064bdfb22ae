/*
 * Contract that takes a database context and any number of container entity ids and asynchronously
 * builds a collection of related aggregates. Because of params, callers may pass the ids inline,
 * as an array, or pass none.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services.Lock
{
	public interface IRelatedAggregateResolver
	{
		 Task<RelatedAggregateCollection> ResolveAsync(EstimatorDatabaseContext context, params EntityId[] containers);
	}
}
