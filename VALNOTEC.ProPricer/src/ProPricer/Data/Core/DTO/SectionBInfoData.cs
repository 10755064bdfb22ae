/*
 * Holds an optional summary field id for Section B info, mapped to the PrpTaskFieldId column.
 * HasContent is true only when that id is set. Serialization writes and reads just that one value
 * after the base content.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class SectionBInfoData : CoreEntityData, IOptionalEntityData
	{
		[DataColumnName("PrpTaskFieldId")]
		internal EntityId? SummaryFieldId;

		internal SectionBInfoData()
		{
		}

		/// <summary>
		/// Reports whether this optional entity carries data. For example, it returns false when
		/// SummaryFieldId is null.
		/// </summary>
		public bool HasContent()
		{
			return this.SummaryFieldId.HasValue;
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.SummaryFieldId);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.SummaryFieldId);
		}
	}
}
