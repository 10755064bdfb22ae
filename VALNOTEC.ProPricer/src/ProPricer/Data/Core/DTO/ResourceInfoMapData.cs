/*
 * Stores a resource info map as two lists: field definitions and value rows. Each entry is a small
 * struct that serializes itself through IDataUnit. The Fields list travels only when the Detail
 * flag is set, and the Values list only when Detail2 is set, so either list can be loaded without
 * the other.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ResourceInfoMapData : CoreEntityData
	{
		/// <summary>
		/// One field definition of the map. Its members are written in declaration order and read
		/// back in the same order. Type goes through DataUnitSerializer instead of a writer
		/// overload.
		/// </summary>
		internal struct Field : IDataUnit
		{
			internal EntityId Id;

			internal ResourceInfoMapFieldType Type;

			internal EntityId? BaseFieldId;

			internal EntityId? ResFieldId;

			internal EntityId? PrpResFieldId;

			/// <summary>
			/// Id comes first and the three optional ids come last. Any reordering here must be
			/// matched in ReadContent, or each id would be read into the wrong member.
			/// </summary>
			public void WriteContent(DataUnitWriter writer)
			{
				writer.Write(this.Id);
				DataUnitSerializer.Write(writer, this.Type);
				writer.Write(this.BaseFieldId);
				writer.Write(this.ResFieldId);
				writer.Write(this.PrpResFieldId);
			}

			public void ReadContent(DataUnitReader reader)
			{
				reader.Read(out this.Id);
				DataUnitSerializer.Read(reader, out this.Type);
				reader.Read(out this.BaseFieldId);
				reader.Read(out this.ResFieldId);
				reader.Read(out this.PrpResFieldId);
			}
		}

		/// <summary>
		/// One value row of the map, tied to its field by FieldId. The five remaining ids besides
		/// Id and FieldId are optional.
		/// </summary>
		internal struct Value : IDataUnit
		{
			internal EntityId Id;

			internal EntityId FieldId;

			internal EntityId? ParentId;

			internal EntityId? DirRateId;

			internal EntityId? LaborCategoryId;

			internal EntityId? ResFieldValueId;

			internal EntityId? PrpResFieldValueId;

			/// <summary>
			/// Writes the two required ids first, then the five optional ones. ReadContent follows
			/// the same sequence.
			/// </summary>
			public void WriteContent(DataUnitWriter writer)
			{
				writer.Write(this.Id);
				writer.Write(this.FieldId);
				writer.Write(this.ParentId);
				writer.Write(this.DirRateId);
				writer.Write(this.LaborCategoryId);
				writer.Write(this.ResFieldValueId);
				writer.Write(this.PrpResFieldValueId);
			}

			public void ReadContent(DataUnitReader reader)
			{
				reader.Read(out this.Id);
				reader.Read(out this.FieldId);
				reader.Read(out this.ParentId);
				reader.Read(out this.DirRateId);
				reader.Read(out this.LaborCategoryId);
				reader.Read(out this.ResFieldValueId);
				reader.Read(out this.PrpResFieldValueId);
			}
		}

		/// <summary>
		/// Present only for instances loaded or saved with the Detail flag.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<ResourceInfoMapData.Field> Fields;

		/// <summary>
		/// Present only with Detail2, independent of Fields.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail2)]
		internal DataContainer<ResourceInfoMapData.Value> Values;

		internal ResourceInfoMapData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			// With only Detail set, Values is neither written nor read, so on read it keeps
			// whatever value it already had.
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				writer.Write(this.Fields);
			}
			if (this.dataFlags[CoreDataFlags.Detail2])
			{
				writer.Write(this.Values);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				reader.Read(out this.Fields);
			}
			if (this.dataFlags[CoreDataFlags.Detail2])
			{
				reader.Read(out this.Values);
			}
		}
	}
}
