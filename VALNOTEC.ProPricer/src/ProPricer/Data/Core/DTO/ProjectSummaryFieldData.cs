/*
 * Serializes a named project summary field: a sort type under the Master flag and, under Detail,
 * mappings from project items to task fields. Both blocks follow the named base content, Master
 * before Detail. ReadContent reads them in that order, using the same flags the writer used.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using ElementMappingDataContainer = DataContainer<ProjectSummaryFieldData.Mapping>;

    /*
     * Project Element base structures
     */

    /// <summary>
    /// Base class for Project Summary Field.
    /// 
    /// Transferability: Phase Dependent.
    /// Detail Objects: Sources.
    /// </summary>
    [Serializable]
    public sealed class ProjectSummaryFieldData : NamedEntityData
    {
        /*
         * Structures
         */

        [Serializable]
        public struct Mapping : IDataUnit
        {
            /// <summary>
            /// Stored in the ProjectItemId column.
            /// </summary>
            [DataColumnName("ProjectItemId")]
            internal EntityId ItemId;
            /// <summary>
            /// Stored in the PrpTaskFieldId column.
            /// </summary>
            [DataColumnName("PrpTaskFieldId")]
            internal EntityId SourceId;

            /*
             * Construction.
             */

            internal Mapping(EntityId elementId, EntityId sourceId)
            {
                this.ItemId = elementId;
                this.SourceId = sourceId;
            }


            /*
             * Content Interface.
             */

            public void WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.ItemId);
                writer.Write(this.SourceId);
            }
            public void ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ItemId);
                reader.Read(out this.SourceId);
            }
        }

        
        /// <summary>
        /// Written only under Master, through DataUnitSerializer, and read back the same way.
        /// </summary>
        internal SummaryFieldSortType SortType;

        [DataFlags(CoreDataFlags.Detail)]
        internal ElementMappingDataContainer Mappings;


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, SortType);
            }

            // Detail is independent of Master; with only Detail set, the mappings follow the base
            // content directly.
            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(Mappings);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                // Reads the sort type before the mappings, matching the write order.
                DataUnitSerializer.Read(reader, out SortType);
            }

            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out Mappings);
            }
        }
    }
}
