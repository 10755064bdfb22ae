/*
 * Holds vendor details (location, optional small-business code id, status and comments) plus
 * custom fields and access tags. Serialization follows the base content in two independently
 * flagged blocks. The Master flag carries location through comments, and the CustomFields flag
 * carries the custom field records, so a unit may hold either block, both or neither. AccessTags
 * is not serialized here and is exposed by reference through IAccessTagTargetData.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class VendorData : NamedEntityData, IAccessTagTargetData
    {
        internal LocationInfoData Location;
        internal EntityId? SmallBusinessCodeId;
        internal VendorStatus Status;
        internal string Comments;

        internal DataContainer<DataRecord<CustomFieldData>> CustomFields;

        internal AccessTagDataContainer AccessTags;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags
        {
            get { return ref AccessTags; }
        }

        internal VendorData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                // Location serializes itself inline, and ReadContent must read the same values
                // back in the same order.
                this.Location.WriteContent(writer);
                writer.Write(this.SmallBusinessCodeId);
                writer.Write(this.Status);
                writer.Write(this.Comments);
            }

            if (dataFlags[CoreDataFlags.CustomFields])
            {
                writer.Write(this.CustomFields);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                this.Location.ReadContent(reader);
                reader.Read(out SmallBusinessCodeId);
                reader.Read(out Status);
                reader.Read(out Comments);
            }

            if (dataFlags[CoreDataFlags.CustomFields])
            {
                reader.Read(out this.CustomFields);
            }
        }
    }
}
