/*
 * One rate value for a period with an override flag, marked Serializable.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    [Serializable]
    public sealed class RateSnapshot
    {
        public DateTime Period;
        public double Value;
        public bool IsOverride;
    }
}
