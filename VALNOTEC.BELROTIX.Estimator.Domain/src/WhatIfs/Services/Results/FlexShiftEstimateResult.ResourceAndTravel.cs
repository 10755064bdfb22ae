/*
 * Wraps a resource or travel estimate with its totals before and after a flex-shift what-if, a
 * rate type, a status, a delete flag and an error, passing everything but the estimate to the
 * non-generic base. The generic layer exposes the estimate's Id and asks each subclass for the
 * owning task through GetTaskId, which both subclasses answer with Estimate.Task. The travel
 * variant always reports the rate type "Cost" and also keeps the by-date distribution from before
 * the change.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results
{
    /// <summary>
    /// T must be an aggregate root and a spread container, which gives Estimate an Id that the
    /// subclasses and the process result rely on.
    /// </summary>
    public abstract class FlexShiftEstimateResult<T> : FlexShiftEstimateResult where T : AggregateRoot, ISpreadContainer
    {
        #region Methods

        /// <summary>
        /// Each concrete result supplies the task its estimate belongs to; TaskId calls this on
        /// every read instead of caching it.
        /// </summary>
        protected abstract EntityId GetTaskId();

        #endregion

        #region Constructor(s)

        public FlexShiftEstimateResult(T estimate, double previousTotalAmount, double totalAmount, string rateType,
            WhatIfStatus status, bool delete, string error)
            : base(previousTotalAmount, totalAmount, rateType, status, delete, error)
        {
            Estimate = estimate;
        }

        #endregion

        #region Properties

        public T Estimate { get; private set; }
        /// <summary>
        /// FlexShiftProcessResult compares this Id to reject duplicates, so two results wrapping
        /// estimates with the same Id count as one.
        /// </summary>
        public EntityId Id => Estimate.Id;
        public EntityId TaskId => GetTaskId();

        #endregion
    }

    public class FlexShiftResourceEstimateResult : FlexShiftEstimateResult<ResourceEstimate>
    {
        #region Methods

        protected override EntityId GetTaskId()
        {
            return Estimate.Task;
        }

        #endregion

        #region Constructor(s)

        public FlexShiftResourceEstimateResult(ResourceEstimate estimate, double previousTotalAmount,
            double totalAmount, string rateType, WhatIfStatus status, bool delete = false, string error = null)
            : base(estimate, previousTotalAmount, totalAmount, rateType, status, delete, error)
        {
        }

        #endregion
    }

    public class FlexShiftTravelEstimateResult : FlexShiftEstimateResult<TravelEstimate>
    {
        #region Methods

        protected override EntityId GetTaskId()
        {
            return Estimate.Task;
        }

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Travel results take no rate type argument; the base always receives "Cost", unlike
        /// resource results, where the caller chooses it.
        /// </summary>
        public FlexShiftTravelEstimateResult(TravelEstimate estimate, double previousTotalAmount, double totalAmount,
            Dictionary<System.DateTime, double> previousDistribution, WhatIfStatus status, bool delete = false,
            string error = null)
            : base(estimate, previousTotalAmount, totalAmount, "Cost", status, delete, error)
        {
            PreviousDistribution = previousDistribution;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the reference passed to the constructor, keyed by date, with the amounts as they
        /// were before the shift.
        /// </summary>
        public Dictionary<System.DateTime, double> PreviousDistribution { get; private set; }

        #endregion
    }
}
