/*
 * Holds imported travel estimates as ITravelEstimateInfo in insertion order, building each entry
 * through a factory rather than accepting ready objects. The two Add overloads choose the estimate
 * kind: a distribution produces a TravelEstimateInfo, while an array of int-double pairs produces
 * a TravelDiscreteEstimateInfo. Both lookups match on the Id of each estimate's Task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class TravelEstimateInfoCollection : IEnumerable<ITravelEstimateInfo>
    {
        IList<ITravelEstimateInfo> estimates;

        public TravelEstimateInfoCollection()
        {            
            estimates = new List<ITravelEstimateInfo>();
        }

        public int Count => estimates.Count;

        public void Add(Guid id, PBSInfo pbs, TaskInfo task, TravelInfo travel, EstimateDistributionInfo distribution, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
        {
            var estimate = TravelEstimateInfo.Factory.Create(id, pbs, task, travel, distribution, costDetailInfo, fee);
            estimates.Add(estimate);
        }

        public void Add(Guid id, PBSInfo pbs, TaskInfo task, TravelInfo travel, KeyValuePair<int, double>[] values, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
        {
            var estimate = TravelDiscreteEstimateInfo.Factory.Create(id, pbs, task, travel, values, costDetailInfo, fee);
            estimates.Add(estimate);
        }

        /// <summary>
        /// Returns the first estimate added for the task, or null when none matches; any later
        /// estimates for the same task are ignored here.
        /// </summary>
        public ITravelEstimateInfo Find(Guid task)
        {
            return estimates.FirstOrDefault(e => e.Task.Id == task);
        }

        /// <summary>
        /// Lazily yields every estimate for the task in insertion order, scanning the list again on
        /// each enumeration.
        /// </summary>
        public IEnumerable<ITravelEstimateInfo> FindAll(Guid task)
        {
            foreach (var estimate in estimates)
            {
                if(estimate.Task.Id == task)
                {
                    yield return estimate;
                }
            }
        }

        public IEnumerator<ITravelEstimateInfo> GetEnumerator()
        {
            return estimates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
