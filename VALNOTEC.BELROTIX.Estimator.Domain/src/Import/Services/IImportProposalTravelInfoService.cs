/*
 * Builds ProposalTravelInfo for a proposal id from a ProposalTravel source object.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalTravelInfoService
    {
        ProposalTravelInfo Import(ProposalTravel proposalTravelInfo, EntityId proposalId);
    }
}
