/*
 * Extends the resource-group assignment data with an optional task selection reference, a one-byte
 * flags value and a container of derivative resources. The master content adds the selection id
 * and the flags after whatever the base class writes. The derivative-resource hooks write or read
 * the container. Each read method takes fields in exactly the order its matching write produced
 * them.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using DerivativeResourceDataContainer = DataContainer<ResourceGroupAssignmentDefinitionData.DerivativeResource>;

    /// <summary>
    /// The Autogroup assignment is a specialized <see cref="ResourceGroupAssignmentDefinitionData"/>,
    /// which carried the <see cref="TaskSelectionData"/> and a rescale flag <see cref="ResourceGrouping.Autogroup.Flags"/>.
    /// </summary>
    [Serializable]
    public sealed class AutogroupData : ResourceGroupAssignmentDefinitionData
    {
        /*
         * Columns.
         */

        [DataColumnName("PrpDataSelectionId")]
        internal EntityId? TaskSelectionId;

        /// <summary>
        /// Stored in the column named InitialPosition, although the field holds flags.
        /// </summary>
        [DataColumnName("InitialPosition")]
        internal Byte Flags;

        /// <summary>
        /// Elements are the base DerivativeResource kind, without the Spread that
        /// ResourceGroupAssignmentData adds to its own.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail1)]
        internal DerivativeResourceDataContainer DerivativeResources;

        internal AutogroupData() { }

        /*
         * Content Interface.
         */

        protected override void WriteMasterContent(DataUnitWriter writer)
        {
            // The base fields come first in the stream, so ReadMasterContent must call its base
            // before it reads the selection id.
            base.WriteMasterContent(writer);

            writer.Write(this.TaskSelectionId);

            writer.Write(this.Flags);
        }
        protected override void ReadMasterContent(DataUnitReader reader)
        {
            base.ReadMasterContent(reader);

            reader.Read(out this.TaskSelectionId);

            reader.Read(out this.Flags);
        }

        protected override void WriteDerivativeResourceContent(DataUnitWriter writer)
        {
            writer.Write(this.DerivativeResources);
        }
        protected override void ReadDerivativeResourceContent(DataUnitReader reader)
        {
            reader.Read(out this.DerivativeResources);
        }
    }
}
