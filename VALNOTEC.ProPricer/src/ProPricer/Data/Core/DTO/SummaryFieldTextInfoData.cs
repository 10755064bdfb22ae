/*
 * Serializes a record holding a category enum and an optional field id. Both are appended after
 * the base entity content with no flag checks.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class SummaryFieldTextInfoData : CoreEntityData
	{
		/// <summary>
		/// Mapped to the column named Category.
		/// </summary>
		[DataColumnName("Category")]
		internal TaskTextCategory Type;

		/// <summary>
		/// Nullable, so a record with no field id comes back as absent after a round trip.
		/// </summary>
		[DataColumnName("PrpTaskFieldId")]
		internal EntityId? FieldId;

		internal SummaryFieldTextInfoData()
		{
		}

		/// <summary>
		/// Type is written before FieldId. ReadContent must keep this order.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			DataUnitSerializer.Write(writer, this.Type);
			writer.Write(this.FieldId);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			DataUnitSerializer.Read(reader, out this.Type);
			reader.Read(out this.FieldId);
		}
	}
}
