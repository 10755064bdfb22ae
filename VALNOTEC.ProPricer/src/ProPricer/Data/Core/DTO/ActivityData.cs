/*
 * Serializes an activity record: the inherited named-entity content, then the period, then the
 * activities text, and ReadContent takes them back in that same order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ActivityData : NamedEntityData
	{
		internal PeriodData Period;
		[Clob]
		internal String Activities;

		internal ActivityData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );
			// Period is serialized inline through its own methods, so both sides must call it at
			// this point, between the base content and Activities.
			Period.WriteContent( writer );
			writer.Write( Activities );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );
			Period.ReadContent( reader );
			reader.Read( out Activities );
		}

		#endregion
	}
}
