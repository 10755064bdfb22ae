/*
 * Describes a resource estimate placed on a task and breakdown node under an alias, with a spread,
 * an optional fee and discrete values keyed by int.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceEstimateSnapshot
    {
        public Guid Id;
        public Guid ProposalBreakdownStructure;
        public Guid Task;
        public Guid Alias;
        public SpreadSnapshot Spread;
        public bool EquivalentHeads;
        public double? Fee;
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public IDictionary<int, double> DiscreteValues;
    }

    /// <summary>
    /// Describes how an amount is spread, by a method over a duration, with an optional curve
    /// reference.
    /// </summary>
    public sealed class SpreadSnapshot
    {
        public CurveSnapshot Curve;
        public SpreadMethod Method;
        public double Amount;
        public DurationSnapshot Duration;

        /// <summary>
        /// A curve reference made of a nullable Id and a Conflicted flag, separate from the library
        /// CurveSnapshot type.
        /// </summary>
        public sealed class CurveSnapshot
        {
            public Guid? Id;
            public bool Conflicted;
        }

        public sealed class DurationSnapshot
        {
            public int Constraint;
            public int Offset;
            public int Duration;
        }
    }
}
