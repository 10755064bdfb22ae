/*
 * Synchronous full-proposal import of one discrete estimate into the proposal with the given id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalDiscreteEstimateService
    {
        ImportFullProposalEstimateResult Import(ImportFullProposalDiscreteEstimateInfo estimate, EntityId proposal);
    }
}
