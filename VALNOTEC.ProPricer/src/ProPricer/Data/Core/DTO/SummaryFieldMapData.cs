/*
 * Stores a summary field map as a list of Content rows. Each row links a field id to optional
 * parent, value and title ids. The list is written and read only when the Detail flag is set.
 * Otherwise only the base content travels, and Values keeps its previous value on read.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class SummaryFieldMapData : CoreEntityData
	{
		/// <summary>
		/// One map row. Id and FieldId are required; ParentId, ValueId and TitleId may be null.
		/// </summary>
		internal struct Content : IDataUnit
		{
			internal EntityId Id;

			internal EntityId FieldId;

			internal EntityId? ParentId;

			internal EntityId? ValueId;

			internal EntityId? TitleId;

			/// <summary>
			/// Writes the five ids in declaration order. ReadContent must keep that order, because
			/// the ids are stored without names.
			/// </summary>
			public void WriteContent(DataUnitWriter writer)
			{
				writer.Write(this.Id);
				writer.Write(this.FieldId);
				writer.Write(this.ParentId);
				writer.Write(this.ValueId);
				writer.Write(this.TitleId);
			}

			public void ReadContent(DataUnitReader reader)
			{
				reader.Read(out this.Id);
				reader.Read(out this.FieldId);
				reader.Read(out this.ParentId);
				reader.Read(out this.ValueId);
				reader.Read(out this.TitleId);
			}
		}

		/// <summary>
		/// Carries the Detail data flag; the methods below test the same flag before touching it.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<SummaryFieldMapData.Content> Values;

		internal SummaryFieldMapData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				writer.Write(this.Values);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				reader.Read(out this.Values);
			}
		}
	}
}
