/*
 * Full-proposal estimate info that adds travel data and a travel cost-detail block to the common
 * fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface IImportFullProposalTravelEstimateInfo : IBaseEstimateInfo
    {
        ImportFullProposalTravelInfo Travel { get; }
        TravelEstimateCostDetailInfo CostDetailInfo { get; }
    }
}
