/*
 * Immutable continuous estimate for a full-proposal import, linked to a PBS element, a task and an
 * ImportFullProposalAliasInfo. It applies the same distribution checks as EstimateInfo, then
 * copies method, curve, amount, offset and duration from an EstimateDistributionInfo. IsDiscrete
 * returns false, which separates it from the discrete variant that shares its interface.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

    public sealed class ImportFullProposalEstimateInfo : BaseInfo, IImportFullProposalAliasEstimateInfo
    {
        #region Constructor

        /// <summary>
        /// pbs, task and alias each throw ArgumentException when null. distribution must be
        /// non-null, since its Method is read directly.
        /// </summary>
        private ImportFullProposalEstimateInfo(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias, 
            EstimateDistributionInfo distribution, Boolean isEquivalentHeads, Double? fee)
            : base(id)
        {
            this.PBS = pbs ?? throw new ArgumentException("pbs"); ;
            this.Task = task ?? throw new ArgumentException("task"); ;
            this.Alias = alias ?? throw new ArgumentException("alias");

            // The method is mandatory: null or empty fails with ArgumentException before the curve
            // rules are checked.
            if (String.IsNullOrEmpty(distribution.Method))
            {
                throw new ArgumentException("Method");
            }

            // Case-insensitive rules: a "load" method must come without a curve, and "none" is
            // never allowed. For example, Method "LOAD" with a curve throws, while "load" with a
            // null curve passes, and "None" always throws InvalidOperationException.
            if (distribution.Curve != null && distribution.Method.Equals("load", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }
            if (distribution.Method.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException();
            }

            // Plain values are copied and Curve keeps the caller's instance, so HasCurve is true
            // exactly when a curve was supplied.
            this.Curve = distribution.Curve;
            this.Method = distribution.Method;
            this.Amount = distribution.Amount;
            this.Offset = distribution.Offset;
            this.Duration = distribution.Duration;
            this.IsEquivalentHeads = isEquivalentHeads;
            this.Fee = fee;
        }

        #endregion


        #region Public Properties 

        public PBSInfo PBS { get; private set; }

        public TaskInfo Task { get; private set; }

        public ImportFullProposalAliasInfo Alias { get; private set; }

        public CurveInfo Curve { get; private set; }

        public String Method { get; private set; }

        public Double Amount { get; private set; }

        public Int32 Offset { get; private set; }

        public Int32 Duration { get; private set; }

        public Boolean IsDiscrete { get { return false; } }

        public Boolean HasCurve { get { return this.Curve != null; } }

        public Boolean IsEquivalentHeads { get; private set; }

        public Double? Fee { get; private set; }

        #endregion

        #region Factory

        public static class Factory
        {
            
            public static ImportFullProposalEstimateInfo Create(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias, 
                EstimateDistributionInfo distribution, Boolean isEquivalentHeads, Double? fee)
            {
                return new ImportFullProposalEstimateInfo(id, pbs, task, alias, distribution, isEquivalentHeads, fee);
            }
        }

        #endregion Factory
    }
}
