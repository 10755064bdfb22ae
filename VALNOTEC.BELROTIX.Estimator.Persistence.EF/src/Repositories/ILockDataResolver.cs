/*
 * Contract that takes an array of entity ids and a database context and asynchronously returns
 * lock information.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	public interface ILockDataResolver
	{
		 Task<ILockInfo[]> ResolveLocksAsync(System.Guid[] entities, EstimatorDatabaseContext context);
	}
}
