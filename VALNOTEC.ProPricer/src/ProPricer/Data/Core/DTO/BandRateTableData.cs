/*
 * Holds a band rate table. It adds a multi-currency switch and an original name, which are
 * serialized only under the Master flag after the base rate table content.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class BandRateTableData : RateTableData
	{
		internal bool MultiCurrency;
		internal string OriginalName;

		internal BandRateTableData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			if(this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.MultiCurrency);
				writer.Write(this.OriginalName);
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			// This gate must match WriteContent, or the reader would consume bytes meant for later
			// fields.
			if(this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.MultiCurrency);
				reader.Read(out this.OriginalName);
			}
		}
	}
}
