/*
 * An indirect pool with a name and description, identified by the inherited Id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class IndirectPoolSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
    }
}
