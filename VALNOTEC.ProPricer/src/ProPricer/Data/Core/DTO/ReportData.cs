/*
 * Moves report definitions and ad hoc report layouts through the DataUnit stream. ReportData
 * writes its type and source type before the base content, so the reader knows the source type
 * before any flag-dependent part is read. For system-sourced reports it clears the Detail flag for
 * the rest of the call and then restores it, so the batch elements are neither written nor read.
 * AdhocReportLayoutData simply appends its definition text after the base content.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ReportData : StandardEntityData, IAccessTagTargetData
    {
        internal ReportType ReportType;
        internal EntityId CategoryId;
        internal string Definition;
        internal DataContainer<BatchReportElement> BatchReportElements;
        internal AccessTagDataContainer AccessTags;
        internal SourceType SourceType = SourceType.User;

        /// <summary>
        /// Returns a reference to the field, so callers working through the interface can replace
        /// or change the container in place.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;

        internal ReportData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            // The flags are saved because the system-source check below may clear Detail for this
            // call only; they are restored at the end.
            var tmp = this.dataFlags;

            // ReportType and SourceType are placed ahead of the base content so the Detail
            // decision is known before base and detail parts are processed.
            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.ReportType);
                DataUnitSerializer.Write(writer, this.SourceType);
                if (this.SourceType == SourceType.System) this.dataFlags &= ~CoreDataFlags.Detail;
            }

            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.CategoryId);
                writer.Write(this.Definition);
            }

            if (this.dataFlags[CoreDataFlags.Detail]) writer.Write(this.BatchReportElements);

            // Restoring the flags keeps the temporary Detail removal from leaking into later use
            // of this instance.
            this.dataFlags = tmp;
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            var tmp = this.dataFlags;

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.ReportType);
                DataUnitSerializer.Read(reader, out this.SourceType);
                // This must run on the read side as well; otherwise the reader would expect batch
                // elements that a system report never wrote.
                if (this.SourceType == SourceType.System) this.dataFlags &= ~CoreDataFlags.Detail;
            }

            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.CategoryId);
                reader.Read(out this.Definition);
            }

            if (this.dataFlags[CoreDataFlags.Detail]) reader.Read(out this.BatchReportElements);

            this.dataFlags = tmp;
        }

        /// <summary>
        /// One entry of a batch report: its own id, the report it points to, its position and a
        /// definition string, stored in that order.
        /// </summary>
        [Serializable]
        public struct BatchReportElement : IDataUnit
        {
            internal EntityId Id;
            internal EntityId ReportId;
            internal int Position;
            internal string Definition;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.Id);
                writer.Write(this.ReportId);
                writer.Write(this.Position);
                writer.Write(this.Definition);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.Id);
                reader.Read(out this.ReportId);
                reader.Read(out this.Position);
                reader.Read(out this.Definition);
            }
        }
    }
    
    [Serializable]
    public sealed class AdhocReportLayoutData : StandardEntityData
    {
        /// <summary>
        /// Definition carries the Clob attribute; it is written after the base content whatever the
        /// flags are.
        /// </summary>
        [Clob]
        internal string Definition;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(this.Definition);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out this.Definition);
        }
    }
}
