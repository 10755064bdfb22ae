/*
 * Stores a resource summary definition with its access tags and source type. On both write and
 * read, the type comes before the base content, and a System type clears Detail until the call
 * ends, so the base content is handled without Detail for system summaries. The definition text
 * follows under Master.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceSummaryDefinitionData : StandardEntityData, IAccessTagTargetData
    {
        [Clob]
        internal string Definition;
        internal AccessTagDataContainer AccessTags;
        internal SourceType Type = SourceType.User;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;

        internal ResourceSummaryDefinitionData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            var tmp = this.dataFlags;

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, Type);
                // Example: flags Master|Detail with Type System leave only Master, so
                // base.WriteContent runs without Detail.
                if (this.Type == SourceType.System) this.dataFlags &= ~CoreDataFlags.Detail;
            }

            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Definition);
            }

            this.dataFlags = tmp;
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            var tmp = this.dataFlags;

            if (this.dataFlags[CoreDataFlags.Master])
            {
                // Reading the type first lets the same Detail decision be made before
                // base.ReadContent, keeping both sides in step.
                DataUnitSerializer.Read(reader, out Type);
                if (this.Type == SourceType.System) this.dataFlags &= ~CoreDataFlags.Detail;
            }

            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.Definition);
            }

            this.dataFlags = tmp;
        }
    }
}
