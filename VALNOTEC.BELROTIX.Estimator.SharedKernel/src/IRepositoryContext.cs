/*
 * Saves all pending changes asynchronously, returning an int and honouring cancellation, or
 * discards them all.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
    public interface IRepositoryContext
    {
        Task<int> SaveAllChangesAsync(CancellationToken cancellationToken = default);

        void DiscardAllChanges();
    }
}
