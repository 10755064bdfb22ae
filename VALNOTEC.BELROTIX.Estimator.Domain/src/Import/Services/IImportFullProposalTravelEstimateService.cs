/*
 * Imports a full-proposal travel estimate for a proposal id, taking per-week and per-month day
 * counts and the previously imported proposal data.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalTravelEstimateService
    {
        ImportFullProposalTravelEstimateResult Import(ImportFullProposalTravelEstimateInfo estimate,
            EntityId proposal, double daysPerWeek, double daysPerMonth, ImportedProposalDataResult importedData);
    }
}
