using System;
using System.Collections.Generic;
using NodaTime;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class ZoneTimestamp : ValueObject<ZoneTimestamp>
    {
        /// <summary>
        /// Create a new <see cref="ZoneTimestamp"/> with system timestamp and associated zone
        /// </summary>
        /// <param name="zone">Zone information</param>
        public ZoneTimestamp(ZoneInfo zone)
        {
            if (zone == null) throw new ArgumentNullException(nameof(zone));

            Value = Timestamp.GetTimestamp().Value.InZone(zone.Value);
        }
        /// <summary>
        /// Create a new <see cref="ZoneTimestamp"/> using the given timestamp and associated zone
        /// </summary>
        /// <param name="timestamp">Timestamp equivalent</param>
        /// <param name="zone">Zone information</param>
        public ZoneTimestamp(Timestamp timestamp, ZoneInfo zone)
        {
            if (timestamp == null) throw new ArgumentNullException(nameof(timestamp));
            if (zone == null) throw new ArgumentNullException(nameof(zone));

            Value = timestamp.Value.InZone(zone.Value);
        }
        /// <summary>
        /// Create a new <see cref="ZoneTimestamp"/> using a given zoned timestamp
        /// </summary>
        /// <param name="timestamp">Timestamp instance</param>
        public ZoneTimestamp(ZonedDateTime timestamp) => Value = timestamp;

        public ZonedDateTime Value { get; private set; }

        public DateTimeOffset ToDateTimeOffset() => Value.ToDateTimeOffset();

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString() => Value.ToString();
    }
}
