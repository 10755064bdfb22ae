/*
 * Holds a burden rate table: the algorithm it uses, an optional asset table and an original name.
 * These three are written and read after the base content on every pass, with no flag gating.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable, DataDescriptorType(typeof(RateTableWithTimescaleDataDescriptor))]
	public sealed class BurdenRateTableData : RateTableData
	{
		internal const TimeUnit DefaultTimescale = TimeUnit.Year;
		internal EntityId AlgorithmId;
		internal EntityId? AssetTableId;
		internal string OriginalName;

		internal BurdenRateTableData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			// The order must match ReadContent, because no data flag selects these fields.
			writer.Write(this.AlgorithmId);
			writer.Write(this.AssetTableId);
			writer.Write(this.OriginalName);
		}
		
		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			reader.Read(out this.AlgorithmId);
			reader.Read(out this.AssetTableId);
			reader.Read(out this.OriginalName);
		}
	}
}
