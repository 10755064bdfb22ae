/*
 * Base type that gives each deriving snapshot its Guid Id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public class DataBaseSnapshot
    {
        public Guid Id;
    }
}
