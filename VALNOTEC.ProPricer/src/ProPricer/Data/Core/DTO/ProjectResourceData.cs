/*
 * Serializes a named project resource and its mappings from project items to resources. The
 * mapping container is written and read only when the Detail flag is set; otherwise only the named
 * base content travels.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using ElementMappingDataContainer = DataContainer<ProjectResourceData.Mapping>;

    /*
     * Project Element base structures
     */

    /// <summary>
    /// Base class for Project Resource.
    /// 
    /// Transferability: Phase Dependent.
    /// Detail Objects: Sources.
    /// </summary>
    [Serializable]
    public sealed class ProjectResourceData : NamedEntityData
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
            /// Stored in the ResourceId column.
            /// </summary>
            [DataColumnName("ResourceId")]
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
                // Item id then source id, and ReadContent reads them in that order.
                writer.Write(this.ItemId);
                writer.Write(this.SourceId);
            }
            public void ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ItemId);
                reader.Read(out this.SourceId);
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

            // Mappings travel only with Detail; with it clear, the field is not read and keeps its
            // prior value.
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
