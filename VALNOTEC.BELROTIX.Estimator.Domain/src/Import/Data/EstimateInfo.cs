/*
 * Immutable record of one non-discrete estimate tied to a PBS element, a task and an alias. It
 * checks an EstimateDistributionInfo's method and curve, then copies the distribution's values
 * into its own properties. EstimateInfoCollection creates it through the nested Factory.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

    /// <summary>
    /// Represents essential information of an estimate.
    /// </summary>
    public sealed class EstimateInfo : BaseInfo, IAliasEstimateInfo
    {
        #region Constructor

        /// <summary>
        /// pbs, task and alias must be non-null, or ArgumentException is thrown. distribution must
        /// also be non-null, since its Method is read directly.
        /// </summary>
        private EstimateInfo(Guid id, PBSInfo pbs, TaskInfo task, AliasInfo alias, EstimateDistributionInfo distribution, Boolean isEquivalentHeads, Double? fee)
            : base(id)
        {
            PBS = pbs ?? throw new ArgumentException("pbs");
            Task = task ?? throw new ArgumentException("task");
            Alias = alias ?? throw new ArgumentException("alias");

            // A null or empty Method throws ArgumentException before any other distribution check
            // runs.
            if (String.IsNullOrEmpty(distribution.Method))
            {
                throw new ArgumentException("Method");
            }

            // Both checks ignore letter case. Method "Load" with a curve throws
            // InvalidOperationException, while "Load" without a curve passes. "none" is refused
            // whether or not a curve is present.
            if (distribution.Curve != null && distribution.Method.Equals("load", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }
            if (distribution.Method.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }

            // The numbers and flags are copied, so later edits to the distribution object do not
            // reach this estimate, but Curve refers to the same CurveInfo instance.
            Curve = distribution.Curve;
            Method = distribution.Method;
            Amount = distribution.Amount;
            Offset = distribution.Offset;
            Duration = distribution.Duration;
            IsEquivalentHeads = isEquivalentHeads;
            Fee = fee;
        }

        #endregion


        #region Public Properties 

        public PBSInfo PBS { get; private set; }

        public TaskInfo Task { get; private set; }

        public AliasInfo Alias { get; private set; }

        public CurveInfo Curve { get; private set; }

        public String Method { get; private set; }

        public Double Amount { get; private set; }

        public Int32 Offset { get; private set; }

        public Int32 Duration { get; private set; }

        /// <summary>
        /// This is constant false for this type, whose values come from a method, amount, offset
        /// and duration rather than a value array.
        /// </summary>
        public Boolean IsDiscrete { get { return false; } }

        public Boolean HasCurve { get { return Curve != null; } }

        #endregion




        public Boolean IsEquivalentHeads { get; private set; }

        public Double? Fee { get; private set; }


        #region Factory

        public static class Factory
        {
            public static EstimateInfo Create(Guid id, PBSInfo pbs, TaskInfo task, AliasInfo alias, EstimateDistributionInfo distribution, Boolean isEquivalentHeads, Double? fee)
            {
                return new EstimateInfo(id, pbs, task, alias, distribution, isEquivalentHeads, fee);
            }
        }

        #endregion
    }
}
