/*
 * Declares asynchronous resolution of a RelatedAggregateCollection for any number of proposal
 * Tasks, which are passed as params.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public interface IResolveRelatedTaskAggregatesService
    {
        Task<RelatedAggregateCollection> ResolveAsync(params ProposalManagement.Model.Task[] collection);
    }
}
