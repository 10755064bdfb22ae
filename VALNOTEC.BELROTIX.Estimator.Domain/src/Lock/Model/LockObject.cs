/*
 * Describes one locked entity as a value: its source id, its aggregate type and whether it is the
 * root of the lock. Instances are built only through the nested Factory, which fixes the root
 * flag, and two instances are equal when all three values match.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class LockObject :
        ValueObject<LockObject>
    {
        private LockObject(EntityId source, LockAggregateType type, bool isRoot)
        {
            // A null source throws, so every lock object carries an id.
            Source = source ?? throw new ArgumentNullException();
            IsRoot = isRoot;
            Type = type;
        }

        public EntityId Source { get; }
        public bool IsRoot { get; }
        public LockAggregateType Type { get; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            // Because the root flag is part of equality, the same entity as a root and as a
            // non-root compares unequal.
            return new object[]
            {
                Source,
                IsRoot,
                Type
            };
        }

        public static class Factory
        {
            public static LockObject CreateRoot(
                EntityId source,
                LockAggregateType type) => new LockObject(source, type, true);

            public static LockObject Create(
                EntityId source,
                LockAggregateType type) => new LockObject(source, type, false);
        }
    }
}
