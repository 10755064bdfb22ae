/*
 * Imports a discrete travel estimate for a proposal id, using day counts per week and per month
 * plus a TravelExpenseLibrary; both rates are doubles, so fractional values pass through.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalTravelDiscreteEstimateService
    {
        ImportFullProposalTravelEstimateResult Import(ImportFullProposalTravelDiscreteEstimateInfo estimate,
            EntityId proposal, double daysPerWeek, double daysPerMonth, TravelExpenseLibrary library);
    }
}
