/*
 * Describes one three-point estimate rule: a task selection and a resource filter, plus best-case
 * and worst-case factors and comments. Under Master, the filter Type decides which single target
 * follows it in the stream: a resource id, a resource type, a resource class id, or none. Four
 * further parts each travel under their own flag: resource fields, their text filters, resource
 * assignment fields, and their text filters. Both methods handle these in the same order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ThreePointEstimateData : CoreEntityData
	{
		/// <summary>
		/// Mapped to the PrpDataSelectionId column.
		/// </summary>
		[DataColumnName("PrpDataSelectionId")]
		internal EntityId? TaskSelectionId;

		internal ThreePointEstimateFilterItemType Type;

		internal EntityId? ResourceId;

		internal ResourceType? ResourceType;

		internal EntityId? ResourceClassId;

		internal ResourceFieldDataContainer ResourceFields;

		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<ResourceFieldFilterText> TextResourceFields;

		internal PrpResourceFieldDataContainer ResourceAssignmentFields;

		[DataFlags(CoreDataFlags.Detail1)]
		internal DataContainer<ResourceFieldFilterText> TextResourceAssignmentFields;

		internal double? BestCaseFactor;

		internal double? WorstCaseFactor;

		[Clob]
		internal string BestCaseComment;

		[Clob]
		internal string WorstCaseComment;

		/// <summary>
		/// Carries the AutoNumber attribute and the Read scope, yet it is still written and read
		/// with the other Master fields.
		/// </summary>
		[AutoNumber, DataScope(DataScope.Read)]
		internal int Priority;

		internal ThreePointEstimateData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.TaskSelectionId);
				DataUnitSerializer.Write(writer, this.Type);
				// Type is written before the target so the reader can make the same three-way
				// choice before reading it. For example, a resource filter writes ResourceId and
				// leaves ResourceType and ResourceClassId out of the stream.
				if (DataExtensions.IsResource(this.Type))
				{
					// ResourceId must have a value for a resource filter; Nullable.Value throws
					// InvalidOperationException otherwise.
					writer.Write(this.ResourceId.Value);
				}
				else if (DataExtensions.IsType(this.Type))
				{
					// ResourceType must likewise be set for a type filter.
					DataUnitSerializer.Write(writer, this.ResourceType.Value);
				}
				else if (DataExtensions.IsClass(this.Type))
				{
					// Unlike the other two targets, the class id is written as a nullable value.
					writer.Write(this.ResourceClassId);
				}
				writer.Write(this.BestCaseFactor);
				writer.Write(this.WorstCaseFactor);
				writer.Write(this.BestCaseComment);
				writer.Write(this.WorstCaseComment);
				writer.Write(this.Priority);
			}
			// Each remaining part is independent. When a flag is off, its field is not written,
			// and on read the field keeps its previous value.
			if (this.dataFlags[CoreDataFlags.ResourceFields])
			{
				writer.Write(this.ResourceFields);
			}
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				writer.Write(this.TextResourceFields);
			}
			if (this.dataFlags[CoreDataFlags.PrpResourceFields])
			{
				writer.Write(this.ResourceAssignmentFields);
			}
			if (this.dataFlags[CoreDataFlags.Detail1])
			{
				writer.Write(this.TextResourceAssignmentFields);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.TaskSelectionId);
				DataUnitSerializer.Read(reader, out this.Type);
				if (DataExtensions.IsResource(this.Type))
				{
					// Reads a raw GUID, casts it to EntityId and stores it as a non-null
					// ResourceId.
					this.ResourceId = new EntityId?((EntityId)reader.ReadGuid());
				}
				else if (DataExtensions.IsType(this.Type))
				{
					// Reads into a non-nullable local, then wraps it for the nullable field.
					ResourceType resourceType;
					DataUnitSerializer.Read(reader, out resourceType);
					this.ResourceType = new ResourceType?(resourceType);
				}
				else if (DataExtensions.IsClass(this.Type))
				{
					reader.Read(out this.ResourceClassId);
				}
				reader.Read(out this.BestCaseFactor);
				reader.Read(out this.WorstCaseFactor);
				reader.Read(out this.BestCaseComment);
				reader.Read(out this.WorstCaseComment);
				reader.Read(out this.Priority);
			}
			if (this.dataFlags[CoreDataFlags.ResourceFields])
			{
				reader.Read(out this.ResourceFields);
			}
			if (this.dataFlags[CoreDataFlags.Detail])
			{
				reader.Read(out this.TextResourceFields);
			}
			if (this.dataFlags[CoreDataFlags.PrpResourceFields])
			{
				reader.Read(out this.ResourceAssignmentFields);
			}
			if (this.dataFlags[CoreDataFlags.Detail1])
			{
				reader.Read(out this.TextResourceAssignmentFields);
			}
		}
	}
}
