/*
 * Holds one imported travel cost estimate that is defined by a distribution rather than by
 * discrete values. It ties the estimate to a PBS node, a task and a travel record. The constructor
 * checks the references first and then the distribution method. The method must be non-empty and
 * must not be "none", and a "load" method cannot come with a curve. The distribution's curve,
 * method, amount, offset and duration are then copied onto the estimate. The estimate reports
 * IsDiscrete as false and reports HasCurve when a curve is present.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация об оценке командировочных расходов </summary>
    public sealed class TravelEstimateInfo : BaseInfo, ITravelEstimateInfo
    {
        // methods
        private TravelEstimateInfo(Guid id,
            PBSInfo pbs,
            TaskInfo task,
            TravelInfo travel,
            EstimateDistributionInfo distribution,
            TravelEstimateCostDetailInfo costDetailInfo,
            double? fee)
            : base(id)
        {
            // Null references throw ArgumentException rather than ArgumentNullException, while the
            // fee may be null.
            PBS = pbs ?? throw new ArgumentException(nameof(pbs));
            Task = task ?? throw new ArgumentException(nameof(task));
            Travel = travel ?? throw new ArgumentException(nameof(travel));
            CostDetailInfo = costDetailInfo ?? throw new ArgumentException(nameof(costDetailInfo));

            // A null or empty method is refused before any string comparison, so the Equals calls
            // below never run on null.
            if (string.IsNullOrEmpty(distribution.Method))
                throw new ArgumentException(nameof(distribution.Method));

            // The comparison ignores case. Method "Load" with a curve throws, "Load" without a
            // curve is accepted, and any other allowed method may carry a curve.
            if (distribution.Curve != null &&
                distribution.Method.Equals("load", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }

            // "none" is refused in any casing, whether or not a curve is present.
            if (distribution.Method.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }


            // The values are read from distribution at construction time. The estimate refers to
            // the same Curve object the distribution held.
            Curve = distribution.Curve;
            Method = distribution.Method;
            Amount = distribution.Amount;
            Offset = distribution.Offset;
            Duration = distribution.Duration;
            Fee = fee;
        }

        // properties
        /// <summary> Информация о ПБС </summary>
        public PBSInfo PBS { get; private set; }
        /// <summary> Информация о задаче </summary>
        public TaskInfo Task { get; private set; }
        /// <summary> Информация о командировке </summary>
        public TravelInfo Travel { get; private set; }
        /// <summary> Кривая </summary>
        public CurveInfo Curve { get; private set; }
        /// <summary> Метод </summary>
        public string Method { get; private set; }
        /// <summary> Количество </summary>
        public double Amount { get; private set; }
        /// <summary> Смещение </summary>
        public int Offset { get; private set; }
        /// <summary> Длительность </summary>
        public int Duration { get; private set; }

        /// <summary> Дискретная </summary>
        public bool IsDiscrete => false;

        /// <summary> Есть кривая </summary>
        public bool HasCurve => Curve != null;

        /// <summary> Информация о детализации </summary>
        public TravelEstimateCostDetailInfo CostDetailInfo { get; private set; }

        /// <summary> Является ли оценка по эквиваленту </summary>
        public bool IsEquivalentHeads => false;

        /// <summary>
        /// The fee is optional and is stored unchanged.
        /// </summary>
        public double? Fee { get; private set; }

        // factory
        public static class Factory
        {
            // methods
            public static TravelEstimateInfo Create(Guid id,
              PBSInfo pbs,
              TaskInfo task,
              TravelInfo travel,
              EstimateDistributionInfo distribution,
              TravelEstimateCostDetailInfo costDetailInfo,
              double? fee)
            {
                return new TravelEstimateInfo(id,
                    pbs,
                    task,
                    travel,
                    distribution,
                    costDetailInfo,
                    fee);
            }
        }
    }
}
