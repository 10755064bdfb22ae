/*
 * Lists, for one folder entity, the permission set each user holds, and lays the list out after
 * the base entity content. Each entry writes the user id, then the permission set, and reads them
 * back in that order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class FolderPermissionInfoData : CoreEntityData
    {
        [DataFlags(CoreDataFlags.All)] internal DataContainer<Entry> ItemSet;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            // Unlike the flag-gated types, the list is written unconditionally, so reader and
            // writer agree without consulting the flags.
            writer.Write(ItemSet);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out ItemSet);
        }

        internal struct Entry : IDataUnit
        {
            internal EntityId UserId;
            [DataColumnName("Rights")] internal PermissionSet Permissions;

            public Entry(EntityId userId, PermissionSet permissions)
            {
                UserId = userId;
                Permissions = permissions;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(UserId);
                DataUnitSerializer.Write(writer, Permissions);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out UserId);
                DataUnitSerializer.Read(reader, out Permissions);
            }
        }
    }
}
