/*
 * Holds a title entity with an optional parent title and two text values. Under the Master flag
 * these follow the base content in the order ParentTitleId, Text1, Text2 on both write and read.
 * AccessTags is not serialized here; it is exposed by reference through IAccessTagTargetData, so
 * callers change this object's field directly.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TitleData : StandardEntityData, IAccessTagTargetData
    {
        internal EntityId? ParentTitleId;
        internal String Text1;
        internal String Text2;
        internal AccessTagDataContainer AccessTags;

        internal TitleData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.ParentTitleId);
                writer.Write(this.Text1);
                writer.Write(this.Text2);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out ParentTitleId);
                reader.Read(out Text1);
                reader.Read(out Text2);
            }
        }

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags
        {
            get { return ref AccessTags; }
        }
    }
}
