/*
 * Describes a folder: an optional parent folder id, a category, permission info and access tags.
 * Serialization writes the base content first. The parent id and category follow when Master is
 * set, and the permission info follows when Detail1 is set. ReadContent repeats these tests in the
 * same order, so the two methods must change together.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class FolderData : NamedEntityData, IAccessTagTargetData
	{
		internal EntityId? ParentFolderId;

		internal FolderCategory Category;

		/// <summary>
		/// Permission info belongs to the Detail1 part and is marked with the Read data scope.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail1), DataScope(DataScope.Read)]
		internal FolderPermissionInfoData PermissionInfo;

		internal AccessTagDataContainer AccessTags;

		ref AccessTagDataContainer IAccessTagTargetData.AccessTags
		{
			get
			{
				return ref this.AccessTags;
			}
		}

		internal FolderData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.ParentFolderId);
				DataUnitSerializer.Write(writer, this.Category);
			}
			// The Detail1 test is independent of Master, so permission info can travel with or
			// without the master fields.
			if (this.dataFlags[CoreDataFlags.Detail1])
			{
				DataUnitSerializer.Write<FolderPermissionInfoData>(writer, this.PermissionInfo);
			}
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.ParentFolderId);
				DataUnitSerializer.Read(reader, out this.Category);
			}
			if (this.dataFlags[CoreDataFlags.Detail1])
			{
				DataUnitSerializer.Read<FolderPermissionInfoData>(reader, out this.PermissionInfo);
			}
		}
	}
}
