/*
 * Holds a title table with an optional folder and a summary sort type, serialized after the base
 * content under the Master flag as FolderId then SortType. AccessTags is left out of the
 * serialized content and exposed by reference through IAccessTagTargetData, so updates made
 * through the interface land in this instance's field.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TitleTableData : StandardEntityData, IAccessTagTargetData
    {
        internal EntityId? FolderId;
        internal SummaryFieldSortType SortType;
        internal AccessTagDataContainer AccessTags;

        internal TitleTableData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.FolderId);
                writer.Write(this.SortType);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.FolderId);
                reader.Read(out this.SortType);
            }
        }

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags
        {
            get { return ref AccessTags; }
        }
    }
}
