/*
 * Pairs a timestamp with a zone to get a NodaTime zoned date-time or a ZoneTimestamp value.
 */
using NodaTime;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils
{
		public static class TimestampExtensions
		{
				/// <summary>
				/// Builds the ZonedDateTime from the timestamp's instant and the zone's time zone.
				/// </summary>
				public static ZonedDateTime ToZonedDateTime(this Timestamp source, ZoneInfo zone) => new ZonedDateTime(source.Value, zone.Value);

				public static ZoneTimestamp ToZoneTimestamp(this Timestamp source, ZoneInfo zone) => new ZoneTimestamp(source, zone);
		}
}
