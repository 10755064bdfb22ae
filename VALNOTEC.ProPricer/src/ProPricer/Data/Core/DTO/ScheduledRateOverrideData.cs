/*
 * Serializes an override of a scheduled rate. The master section writes the override flags first,
 * so the reader knows which optional fields follow. Rates is then serialized under the same data
 * flags.
 */
using System;

using VALNOTEC.Core.IO;

using VALNOTEC.ProPricer.Data.Core.DTO;

using OverrideFlags = VALNOTEC.ProPricer.Data.ScheduledRateOverrideFlags;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ScheduledRateOverrideData : CoreEntityData
	{
		internal EntityId SchedRateId;

		internal OverrideFlags OverrideFlags;

		internal NText Description;
		internal Double? Discount;

		internal StandardRateDefinitionOverrideData Rates;

		internal ScheduledRateOverrideData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );

			if (GetDataFlags( CoreDataFlags.Master ))
			{
				DataUnitSerializer.Write( writer, OverrideFlags );
				writer.Write( SchedRateId );
				// Optional values are written only when their bit is set. With the Discount bit
				// set and the Description bit clear, only Discount follows SchedRateId.
				if ((OverrideFlags & OverrideFlags.Description) != 0) writer.Write( (String)Description );
				if ((OverrideFlags & OverrideFlags.Discount) != 0) writer.Write( Discount );
			}

			// Runs whether or not Master is set; DataFlags is passed so Rates can choose its own
			// sections.
			Rates.WriteContent( writer, DataFlags );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );

			if (GetDataFlags( CoreDataFlags.Master ))
			{
				DataUnitSerializer.Read( reader, out OverrideFlags );
				reader.Read( out SchedRateId );
				// The writer casts Description to String, but the reader fills the NText through
				// DataUnitSerializer.
				if ((OverrideFlags & OverrideFlags.Description) != 0) DataUnitSerializer.Read( reader, out Description );
				if ((OverrideFlags & OverrideFlags.Discount) != 0) reader.Read( out Discount );
			}

			Rates.ReadContent( reader, DataFlags );
		}

		#endregion
	}
}
