/*
 * Models imported travel estimates in two forms that share one interface. The discrete form holds
 * explicit period values; the distribution form holds a method, amount, offset, duration and
 * optional curve. Each form is built only through its nested Factory, and the constructors reject
 * missing required parts before any state is kept. The collection at the end picks the form by
 * which Add overload is called and keeps estimates in insertion order for lookup by task id.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Travel estimate given as explicit values rather than a spread; IsDiscrete is always true and
    /// IsEquivalentHeads always false.
    /// </summary>
    public sealed class ImportFullProposalTravelDiscreteEstimateInfo : BaseInfo, IImportFullProposalTravelEstimateInfo
    {
        private ImportFullProposalTravelDiscreteEstimateInfo(
            Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, KeyValuePair<int, double>[] values, TravelEstimateCostDetailInfo costDetailInfo, double? fee) : base(id)
        {
            // A null pbs, task, travel or costDetailInfo raises ArgumentException naming the
            // parameter, while a null values array raises ArgumentNullException; fee may stay
            // null.
            PBS = pbs ?? throw new ArgumentException("pbs");
            Task = task ?? throw new ArgumentException("task");
            Travel = travel ?? throw new ArgumentException("travel");
            Values = values ?? throw new ArgumentNullException("values");
            CostDetailInfo = costDetailInfo ?? throw new ArgumentException("costDetailInfo");
            Fee = fee;
        }

        public PBSInfo PBS { get; private set; }

        public TaskInfo Task { get; private set; }

        public ImportFullProposalTravelInfo Travel { get; private set; }

        /// <summary>
        /// Stored as passed, so the array is shared with the caller and later changes to its
        /// elements show through here.
        /// </summary>
        public KeyValuePair<int, double>[] Values { get; private set; }

        public bool IsDiscrete => true;

        public TravelEstimateCostDetailInfo CostDetailInfo { get; private set; }
        public bool IsEquivalentHeads => false;
        public double? Fee { get; private set; }

        public static class Factory
        {
            public static ImportFullProposalTravelDiscreteEstimateInfo Create(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, KeyValuePair<int, double>[] values, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
            {
                return new ImportFullProposalTravelDiscreteEstimateInfo(id, pbs, task, travel, values, costDetailInfo, fee);
            }
        }
    }

    /// <summary>
    /// Travel estimate spread by a distribution method; IsDiscrete is always false and, as in the
    /// discrete form, IsEquivalentHeads is always false.
    /// </summary>
    public sealed class ImportFullProposalTravelEstimateInfo : BaseInfo, IImportFullProposalTravelEstimateInfo
    {
        private ImportFullProposalTravelEstimateInfo(
            Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, EstimateDistributionInfo distribution, TravelEstimateCostDetailInfo costDetailInfo, double? fee) : base(id)
        {
            // These null checks run before the method checks below, so a missing pbs is reported
            // ahead of a bad method.
            PBS = pbs ?? throw new ArgumentException("pbs");
            Task = task ?? throw new ArgumentException("task");
            Travel = travel ?? throw new ArgumentException("travel");
            CostDetailInfo = costDetailInfo ?? throw new ArgumentException("costDetailInfo");

            // An empty or null Method is rejected first because the comparisons below call Equals
            // on it.
            if (string.IsNullOrEmpty(distribution.Method))
                throw new ArgumentException("Method");

            // A curve may not be combined with the load method. The match ignores case, so "LOAD"
            // with a curve throws too, while "load" without a curve passes and leaves HasCurve
            // false.
            if (distribution.Curve != null && distribution.Method.Equals("load", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException();

            // The none method is refused for travel estimates whatever the curve.
            if (distribution.Method.Equals("none", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException();

            Curve = distribution.Curve;
            Method = distribution.Method;
            Amount = distribution.Amount;
            Offset = distribution.Offset;
            Duration = distribution.Duration;
            Fee = fee;
        }

        public PBSInfo PBS { get; private set; }

        public TaskInfo Task { get; private set; }

        public ImportFullProposalTravelInfo Travel { get; private set; }

        public CurveInfo Curve { get; private set; }

        public string Method { get; private set; }

        public double Amount { get; private set; }

        public int Offset { get; private set; }

        public int Duration { get; private set; }

        public bool IsDiscrete => false;

        public bool HasCurve => Curve != null;

        public TravelEstimateCostDetailInfo CostDetailInfo { get; private set; }
        public bool IsEquivalentHeads => false;
        public double? Fee { get; private set; }

        public static class Factory
        {
            public static ImportFullProposalTravelEstimateInfo Create(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, EstimateDistributionInfo distribution, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
            {
                return new ImportFullProposalTravelEstimateInfo(id, pbs, task, travel, distribution, costDetailInfo, fee);
            }
        }
    }

    /// <summary>
    /// Same shape as the alias estimate collection: Add picks the distribution or discrete form,
    /// and Find returns the first estimate for a task id or null. FindAll yields every match lazily
    /// in insertion order.
    /// </summary>
    public sealed class ImportFullProposalTravelEstimateInfoCollection : IEnumerable<IImportFullProposalTravelEstimateInfo>
    {
        IList<IImportFullProposalTravelEstimateInfo> estimates = null;

        public ImportFullProposalTravelEstimateInfoCollection()
        {
            estimates = new List<IImportFullProposalTravelEstimateInfo>();
        }

        public int Count => estimates.Count;

        /// <summary>
        /// Validation errors from the constructor propagate out of Add, and nothing is added when
        /// they do.
        /// </summary>
        public void Add(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, EstimateDistributionInfo distribution, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
        {
            var estimate = ImportFullProposalTravelEstimateInfo.Factory.Create(id, pbs, task, travel, distribution, costDetailInfo, fee);
            estimates.Add(estimate);
        }

        public void Add(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalTravelInfo travel, KeyValuePair<int, double>[] values, TravelEstimateCostDetailInfo costDetailInfo, double? fee)
        {
            var estimate = ImportFullProposalTravelDiscreteEstimateInfo.Factory.Create(id, pbs, task, travel, values, costDetailInfo, fee);
            estimates.Add(estimate);
        }

        public IImportFullProposalTravelEstimateInfo Find(Guid task)
        {
            return estimates.FirstOrDefault(e => e.Task.Id == task);
        }

        public IEnumerable<IImportFullProposalTravelEstimateInfo> FindAll(Guid task)
        {
            foreach (var estimate in estimates)
            {
                if (estimate.Task.Id != task)
                    continue;

                yield return estimate;
            }
        }

        public IEnumerator<IImportFullProposalTravelEstimateInfo> GetEnumerator()
        {
            return estimates.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
