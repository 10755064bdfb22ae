/*
 * Serializes a resource record after the standard entity content, letting this instance's data
 * flags decide which fields go into the stream. With the Master flag, the type, calendar, resource
 * class and work schedule ids and default fields follow. With ResourceFields, the default fields
 * follow. ReadContent mirrors these steps so a record written under given flags reads back under
 * the same flags.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class ResourceData : StandardEntityData, IAccessTagTargetData {
        internal ResourceType Type;
        internal EntityId? CalendarId;
        internal EntityId? ResourceClassId;
        internal EntityId? WorkScheduleId;
        internal ResourceFieldDataContainer DefaultFields;
        internal AccessTagDataContainer AccessTags;

        /// <summary>
        /// Returns a reference to the field itself, so assignments made through the interface
        /// replace this instance's AccessTags directly.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal ResourceData() { }

        /// <summary>
        /// Write order must match ReadContent exactly, field for field.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer) {
            base.WriteContent(writer);
            if (dataFlags[CoreDataFlags.Master]) {
                DataUnitSerializer.Write(writer, Type);
                writer.Write(CalendarId);
                writer.Write(ResourceClassId);
                writer.Write(WorkScheduleId);
                writer.Write(DefaultFields);
            }
            // When both Master and ResourceFields are set, DefaultFields is written twice, and
            // ReadContent reads it twice in the same order.
            if (dataFlags[CoreDataFlags.ResourceFields]) {
                writer.Write(DefaultFields);
            }
        }

        protected override void ReadContent(DataUnitReader reader) {
            base.ReadContent(reader);
            if (dataFlags[CoreDataFlags.Master]) {
                DataUnitSerializer.Read(reader, out Type);
                reader.Read(out CalendarId);
                reader.Read(out ResourceClassId);
                reader.Read(out WorkScheduleId);
                reader.Read(out DefaultFields);
            }
            // With only ResourceFields set, this read alone fills DefaultFields. With both flags
            // set, it overwrites the value read in the Master block.
            if (dataFlags[CoreDataFlags.ResourceFields]) {
                reader.Read(out DefaultFields);
            }
        }
    }
}
