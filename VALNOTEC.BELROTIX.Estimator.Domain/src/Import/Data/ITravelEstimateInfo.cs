/*
 * Estimate info that adds TravelInfo and travel cost details to the common fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface ITravelEstimateInfo : IBaseEstimateInfo
    {
        TravelInfo Travel { get; }
        TravelEstimateCostDetailInfo CostDetailInfo { get; }
    }
}
