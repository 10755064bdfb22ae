/*
 * Declares asynchronous resolution of the EntityLock records to promote for any number of
 * ProposalBreakdownStructure elements, which are passed as params.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public interface IResolveLocksToPromoteService
    {
        Task<IEnumerable<EntityLock>> ResolveFromAsync(params ProposalBreakdownStructure[] collection);
    }
}
