/*
 * Immutable record of one flex-shift estimate: previous and current total amounts, rate type,
 * status, a delete flag and an error message, all set once in the constructor since every setter
 * is private.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results {
    public abstract class FlexShiftEstimateResult {
        public FlexShiftEstimateResult(double previousTotalAmount, double totalAmount, string rateType,
         WhatIfStatus status, bool delete, string error) {

            Delete = delete;
            // The totalAmount argument becomes the current total; the previous total is passed
            // first.
            CurrentTotalAmount = totalAmount;
            PreviousTotalAmount = previousTotalAmount;
            RateType = rateType;
            Status = status;
            Error = error;
        }

        public bool Delete { get; private set; }

        public double PreviousTotalAmount { get; private set; }

        public double CurrentTotalAmount { get; private set; }

        public string RateType { get; private set; }

        public WhatIfStatus Status { get; private set; }
        public string Error { get; private set; }
        public bool HasError {
            get {
                return !string.IsNullOrEmpty(Error); }
        }
    }
}
