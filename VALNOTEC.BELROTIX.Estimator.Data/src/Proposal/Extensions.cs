/*
 * Adds one conversion from Timescale to TimeUnit.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public static class Extensions
    {
        #region Public methods

        /// <summary>
        /// Timescale.Year maps to TimeUnit.Year; every other value, including any unnamed enum
        /// value, maps to TimeUnit.Month.
        /// </summary>
        public static TimeUnit Unit(this Timescale source)
            => source == Timescale.Year ? TimeUnit.Year : TimeUnit.Month;

        #endregion
    }
}
