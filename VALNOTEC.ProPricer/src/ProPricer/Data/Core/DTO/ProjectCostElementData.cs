/*
 * Serializes a named project cost element together with its mappings. Each mapping pairs a project
 * item id with a 16-bit position. The mapping container travels only when the Detail flag is set.
 * The element adds no master fields of its own beyond what the named base class writes.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using ElementMappingDataContainer = DataContainer<ProjectCostElementData.Mapping>;

    /*
     * Project Element base structures
     */

    /// <summary>
    /// Project Cost Element, serving as aggregation sink
    /// for core Allocations.
    /// </summary>
    [Serializable]
    public sealed class ProjectCostElementData : NamedEntityData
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
            /// Stored in the AlgoElementPos column, and written to the stream as an Int16 as well.
            /// </summary>
            [DataColumnName("AlgoElementPos")]
            internal Int16 SourcePos;

            /*
             * Construction.
             */

            internal Mapping(EntityId elementId, int sourcePos)
            {
                this.ItemId = elementId;
                // The int argument is narrowed to Int16. In an unchecked context a value above
                // 32767 wraps, for example 40000 becomes -25536.
                this.SourcePos = (Int16)sourcePos;
            }


            /*
             * Content Interface.
             */

            public void WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.ItemId);
                writer.Write(this.SourcePos);
            }
            public void ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ItemId);
                reader.Read(out this.SourcePos);
            }
        }

        [DataFlags(CoreDataFlags.Detail)]
        internal ElementMappingDataContainer Mappings;


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // With Detail clear, Mappings is neither written nor read and keeps its prior value.
            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(Mappings);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out Mappings);
            }
        }
    }
}
