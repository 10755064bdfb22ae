/*
 * Pairs a field definition Guid with a value Guid and has no Id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class DefaultResourceFieldInfoSnapshot
    {
        public Guid Definition;
        public Guid Value;
    }
}
