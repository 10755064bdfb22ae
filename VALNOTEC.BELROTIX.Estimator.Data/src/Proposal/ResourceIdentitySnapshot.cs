/*
 * Identifies a resource by reference. The resource, indirect pool, rate band and accounting
 * calendar are each held as a nullable Id plus a Conflicted flag, and field values as pairs of
 * definition and value Guids. Library field pairs carry a Conflicted flag and local field pairs do
 * not. Both field lists start empty, while the four single references stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceIdentitySnapshot
    {
        /// <summary>
        /// The resource and rate band references also carry an input type string, which the pool
        /// and calendar references lack.
        /// </summary>
        public ResourceSnapshot Resource;
        public IndirectPoolSnapshot IndirectPool;
        public RateBandSnapshot RateBand;
        public AccountingCalendarSnapshot AccountingCalendar;
        public IList<ResourceFieldSnapshot> ResourceFields = new List<ResourceFieldSnapshot>();
        public IList<LocalResourceFieldSnapshot> LocalFields = new List<LocalResourceFieldSnapshot>();

        public sealed class ResourceSnapshot
        {
            public Guid? Id;
            public string InputType;
            public bool Conflicted;
        }

        public sealed class IndirectPoolSnapshot
        {
            public Guid? Id;
            public bool Conflicted;
        }

        public sealed class RateBandSnapshot
        {
            public Guid? Id;
            public string InputType;
            public bool Conflicted;
        }

        /// <summary>
        /// Definition and Value are non-nullable Guids, so an unset pair holds Guid.Empty in both.
        /// </summary>
        public sealed class ResourceFieldSnapshot
        {
            public Guid Definition;
            public Guid Value;
            public bool Conflicted;
        }

        public sealed class LocalResourceFieldSnapshot
        {
            public Guid Definition;
            public Guid Value;
        }

        public sealed class AccountingCalendarSnapshot
        {
            public Guid? Id;
            /// <summary>
            /// Set to false explicitly, which matches the default for bool.
            /// </summary>
            public bool Conflicted = false;
        }
    }
}
