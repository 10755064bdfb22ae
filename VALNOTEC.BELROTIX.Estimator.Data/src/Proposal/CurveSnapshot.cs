/*
 * A named curve with a CurveType and a weights array that is null until assigned.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class CurveSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
        public CurveType Type;
        public double[] Weights;
    }
}
