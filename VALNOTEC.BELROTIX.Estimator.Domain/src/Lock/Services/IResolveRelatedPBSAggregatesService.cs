/*
 * Declares asynchronous resolution of a RelatedAggregateCollection for any number of
 * ProposalBreakdownStructure elements, which are passed as params.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public interface IResolveRelatedPBSAggregatesService
    {
        Task<RelatedAggregateCollection> ResolveAsync(params ProposalBreakdownStructure[] collection);
    }
}
