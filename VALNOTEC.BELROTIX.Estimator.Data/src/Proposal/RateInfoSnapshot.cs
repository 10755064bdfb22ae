/*
 * Holds an optional default rate plus per-period rates in a list that starts empty.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class RateInfoSnapshot
    {
        public double? DefaultRate;
        public IList<RateSnapshot> Rates = new List<RateSnapshot>();
    }
}
