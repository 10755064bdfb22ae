/*
 * Storage contract for ProposalTravelInfo, found only by its owning proposal's id. It is written
 * through synchronous Create, Update and Delete calls that return nothing to await.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalTravelInfoRepository : IRepository
    {
        Task<ProposalTravelInfo> FindByAsync(EntityId proposal);
        void Create(ProposalTravelInfo generalInfo);
        void Update(ProposalTravelInfo generalInfo);
        void Delete(ProposalTravelInfo generalInfo);
    }
}
