/*
 * Turns IntegrationInfo into ImportedSourceData for one proposal id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalIntegrationInfoService
    {
        ImportedSourceData Import(IntegrationInfo integrationInfo, EntityId proposalId);
    }
}
