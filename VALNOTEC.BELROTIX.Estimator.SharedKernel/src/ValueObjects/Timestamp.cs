using System;
using System.Collections.Generic;
using NodaTime;
using NodaTime.Extensions;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class Timestamp : ValueObject<Timestamp>
    {
        /// <summary>
        /// Create a new <see cref="Timestamp"/> with system values
        /// </summary>
        private Timestamp()
        {
            Value = SystemClock.Instance.GetCurrentInstant();
        }

        /// <summary>
        /// Create a new <see cref="Timestamp"/> rom UTC value
        /// </summary>
        /// <param name="fromUtc"></param>
        private Timestamp(DateTime fromUtc)
        {
            Value = fromUtc.ToInstant();
        }

        /// <summary>
        /// Represents a date and time, with 0.01 nanoseconds resolution. This value is a moment in time in an unspecified time zone.
        /// </summary>
        public Instant Value { get; private set; }

        /// <summary>
        /// Gets DateTime UTC equivalent
        /// </summary>
        /// <returns></returns>
        public DateTime ToDateTimeUtc() => Value.ToDateTimeUtc();

        /// <summary>
        /// Gets DateTimeOffset equivalent
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset ToDateTimeOffset() => Value.ToDateTimeOffset();

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString() => Value.ToString();

        public static Timestamp GetTimestamp() => new Timestamp();

        public static Timestamp LoadFromUtc(DateTime timestamp) => new Timestamp(timestamp);
    }
}
