/*
 * A rate band with a name, a description and an input type string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class RateBandSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
        public String InputType;
    }
}
