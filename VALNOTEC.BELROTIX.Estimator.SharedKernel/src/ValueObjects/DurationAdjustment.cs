/*
 * Bundles a delta, a duration value and an offset into one immutable value object. The shorter
 * constructors chain into the three-argument one and fill a missing delta or offset with 0; the
 * null checks and assignments happen only there. Unlike Duration, no limit is checked on the value
 * or offset.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class DurationAdjustment : ValueObject<DurationAdjustment>
    {
        public DurationAdjustment(DurationValue value) :
            this(value, new DurationOffset(0))
        {
        }

        public DurationAdjustment(DurationValue value, DurationOffset offset) :
            this(new DeltaAdjustment(0), value, offset)
        { }

        public DurationAdjustment(DeltaAdjustment delta, DurationValue value) :
            this(delta, value, new DurationOffset(0))
        { }

        public DurationAdjustment(DeltaAdjustment delta, DurationValue value, DurationOffset offset)
        {
            if (delta == null)
                throw new ArgumentNullException(nameof(delta));

            if (value == null)
                throw new ArgumentNullException(nameof(value));

            if (offset == null)
                throw new ArgumentNullException(nameof(offset));

            this.Delta = delta;
            this.Value = value;
            this.Offset = offset;
        }

        public DeltaAdjustment Delta { get; private set; }
        public DurationValue Value { get; private set; }
        public DurationOffset Offset { get; private set; }

        /// <summary>
        /// Returns a copy with the new offset and the same delta and value.
        /// </summary>
        public DurationAdjustment Update(DurationOffset offset)
        {
            return new DurationAdjustment(Delta, Value, offset);
        }

        /// <summary>
        /// Lists all three parts as the value components handed to the ValueObject base, in the
        /// order delta, value, offset.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<Object>()
            {
                Delta,
                Value,
                Offset
            };
        }
    }
}
