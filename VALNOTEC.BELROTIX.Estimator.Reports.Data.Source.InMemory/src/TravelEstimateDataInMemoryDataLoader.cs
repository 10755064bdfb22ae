using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The travel of the sample proposal: one trip under task T1 with an airfare and a lodging
    /// expense, each with its estimate.
    /// </summary>
    [DataLoaderName("TravelEstimateData")]
    public class TravelEstimateDataInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ProposalTravelEstimateData>>
    {
        protected override async Task<IEnumerable<ProposalTravelEstimateData>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var pbs = (await LoadData<IEnumerable<ProposalBreakdownStructure>, ProposalBreakdownStructureInMemoryDataLoader>(context))
                .First(p => p.Id == Data.PBS111Id);
            var task = (await LoadData<IEnumerable<Model.Task>, ProposalTaskInMemoryDataLoader>(context))
                .First(t => t.Id == (Guid)Data.T1Id);

            var travel = new Travel
            {
                PBSId = pbs.Id,
                Id = Data.TravelId,
                Name = Data.TravelName,
                DestinationName = Data.TravelDestinationName,
                DestinationDescription = Data.TravelDestinationDescription
            };

            return new List<ProposalTravelEstimateData>
            {
                Create(pbs, task, travel, "Airfare", 1, 1, 1, 450, 2),
                Create(pbs, task, travel, "Lodging", 2, 2, 3, 120, 2)
            };
        }

        private static ProposalTravelEstimateData Create(ProposalBreakdownStructure pbs, Model.Task task, Travel travel, string expense, int type, int position, double quantity, double rate, double trips)
        {
            var cost = quantity * rate * trips;
            return new ProposalTravelEstimateData
            {
                PBS = pbs,
                Task = task,
                Travel = travel,
                TravelExpense = new TravelExpense { Name = expense, Type = type, Position = position, Quantity = quantity, Rate = rate, Cost = quantity * rate },
                Estimate = new TravelEstimate
                {
                    Id = Guid.NewGuid(),
                    TaskId = task.Id,
                    SourceId = travel.Id,
                    Amount = cost,
                    DirectCost = cost,
                    TotalPrice = cost * 1.1,
                    StartDate = task.StartDate,
                    EndDate = task.EndDate,
                    Trips = trips
                }
            };
        }
    }
}
