/*
 * Bundles two permission lists for an entity: base permissions, and per-entity permissions that
 * each name an entity, a security item and a permission set. Both lists follow the base content
 * unconditionally, BaseSet first, and are read back in that order.
 */
namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    internal struct EntityPermissionData : IDataUnit
    {
        /// <summary>
        /// The attributes pair these fields with the names ItemId, Area and Rights. ItemId there
        /// names the entity field, not the field called ItemId.
        /// </summary>
        [DataColumnName("ItemId")] internal EntityId EntityId;
        [DataColumnName("Area")] internal SecurityItemId ItemId;
        [DataColumnName("Rights")] internal PermissionSet Permissions;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(EntityId);
            DataUnitSerializer.Write(writer, ItemId);
            DataUnitSerializer.Write(writer, Permissions);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out EntityId);
            DataUnitSerializer.Read(reader, out ItemId);
            DataUnitSerializer.Read(reader, out Permissions);
        }
    }

    public class PermissionInfoData : CoreEntityData
    {
        [DataFlags(CoreDataFlags.Detail)] internal DataContainer<BasePermissionData> BaseSet;
        [DataFlags(CoreDataFlags.Detail)] internal DataContainer<EntityPermissionData> EntitySet;

        internal PermissionInfoData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(BaseSet);
            writer.Write(EntitySet);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out BaseSet);
            reader.Read(out EntitySet);
        }
    }
}
