/*
 * Persistence contract for a proposal's ProposalIntegrationInfo, found asynchronously by proposal
 * id or by its own id. Create, Update and Delete are synchronous void calls.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalIntegrationInfoRepository : IRepository
    {
        Task<ProposalIntegrationInfo> FindByProposalAsync(EntityId proposal);

        Task<ProposalIntegrationInfo> FindByIdAsync(EntityId id);

        void Create(ProposalIntegrationInfo externalInfo);

        void Update(ProposalIntegrationInfo externalInfo);

        void Delete(ProposalIntegrationInfo externalInfo);
    }
}
