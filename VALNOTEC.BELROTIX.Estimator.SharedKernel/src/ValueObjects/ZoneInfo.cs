using System;
using System.Collections.Generic;
using NodaTime;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class ZoneInfo : ValueObject<ZoneInfo>
    {
        /// <summary>
        /// Create a new <see cref="ZoneInfo"/> from string
        /// </summary>
        /// <param name="zone">Complete text zone Ex. America/Los_Angeles</param>
        public ZoneInfo(string zone)
        {
            if (string.IsNullOrEmpty(zone))
                throw new ArgumentException(nameof(zone));

            DateTimeZone instance = DateTimeZoneProviders.Tzdb.GetZoneOrNull(zone);
            if (instance == null)
                throw new ArgumentException("Invalid zone: " + zone);

            Value = instance;
        }

        /// <summary>
        /// Create a new <see cref="ZoneInfo"/> from a DateTimeZone
        /// </summary>
        /// <param name="zone">Representation zone</param>
        public ZoneInfo(DateTimeZone zone)
        {
            if (zone == null) throw new ArgumentNullException(nameof(zone));

            Value = zone;
        }

        /// <summary>
        /// DateTimeZone representation of the zone
        /// </summary>
        public DateTimeZone Value { get; private set; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Value;
        }

        public override string ToString() => Value.ToString();

        public static ZoneInfo GetDefaultZone() => new ZoneInfo(DateTimeZoneProviders.Tzdb.GetSystemDefault());
    }
}
