/*
 * Holds task permissions as a list of entries. Each entry pairs a user id with a permission set,
 * mapped to the Rights column. The list carries the All data flag and is written and read after
 * the base content without any flag test. Each Entry serializes the user id first and the
 * permission set second.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class TaskPermissionInfoData : CoreEntityData
	{
		internal struct Entry : IDataUnit
		{
			internal EntityId UserId;

			[DataColumnName("Rights")]
			internal PermissionSet Permissions;

			public Entry(EntityId userId, PermissionSet permissions)
			{
				this.UserId = userId;
				this.Permissions = permissions;
			}

			/// <summary>
			/// Implemented explicitly, so these methods can be reached only through the IDataUnit
			/// interface.
			/// </summary>
			void IDataUnit.WriteContent(DataUnitWriter writer)
			{
				writer.Write(this.UserId);
				DataUnitSerializer.Write(writer, this.Permissions);
			}

			void IDataUnit.ReadContent(DataUnitReader reader)
			{
				reader.Read(out this.UserId);
				DataUnitSerializer.Read(reader, out this.Permissions);
			}
		}

		/// <summary>
		/// Marked for all data flags; the methods below serialize it whenever the entity is
		/// serialized.
		/// </summary>
		[DataFlags(CoreDataFlags.All)]
		internal DataContainer<TaskPermissionInfoData.Entry> ItemSet;

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write<TaskPermissionInfoData.Entry>(this.ItemSet);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read<TaskPermissionInfoData.Entry>(out this.ItemSet);
		}
	}
}
