/*
 * Gives aggregate-root repositories asynchronous lookup by id, whose result may be null, and bulk
 * deletion. The non-generic base lets them be handled without naming the aggregate type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
    /// <summary>
    /// Marks a repository, whatever aggregate it holds.
    /// </summary>
    public interface IRepository
    {
    }

    public interface IRepository<T> : IRepository where T: AggregateRoot
    {
        Task<T?> FindByAsync(EntityId id);
        Task DeleteAsync(IEnumerable<T> aggregates);
    }
}
