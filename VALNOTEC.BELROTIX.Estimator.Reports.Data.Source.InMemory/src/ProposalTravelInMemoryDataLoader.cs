using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The sample proposal with its travel settings.
    /// </summary>
    [DataLoaderName("ProposalTravel")]
    public class ProposalTravelInMemoryDataLoader : ProposalInMemoryDataLoader
    {
        protected override async Task<Proposal> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var proposal = await base.GetDataCore(context);
            proposal.TravelInfo = new ProposalTravelInfo
            {
                TravelRateTableName = Data.TravelRateTableName,
                TravelRateTableDescription = Data.TravelRateTableDescription,
                DaysPerWeek = 5,
                DaysPerMonth = 21,
                PeoplePerCar = 2,
                PerDiemSingleDayPercent = 75,
                PerDiemFirstDayPercent = 75,
                PerDiemLastDayPercent = 75
            };
            return proposal;
        }
    }
}
