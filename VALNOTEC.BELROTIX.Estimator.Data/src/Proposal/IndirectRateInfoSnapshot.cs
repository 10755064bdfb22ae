/*
 * Names one indirect element and holds its per-period rates in a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class IndirectRateInfoSnapshot
    {
        public String IndirectElement;
        public IList<RateSnapshot> Rates = new List<RateSnapshot>();
    }
}
