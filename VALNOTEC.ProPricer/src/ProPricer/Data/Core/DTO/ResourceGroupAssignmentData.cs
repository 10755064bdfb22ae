/*
 * Extends the resource-group assignment data with a name, a base filter period and an optional
 * base filter task selection, all written after the base master content. It also holds a container
 * of its own derivative resource kind. That nested DerivativeResource hides the base type and adds
 * a spread, serialized with the SpreadInfo section only, after the base derivative content.
 */
using VALNOTEC.Core.IO;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using DerivativeResourceDataContainer = DataContainer<ResourceGroupAssignmentData.DerivativeResource>;

    [Serializable]
    public sealed class ResourceGroupAssignmentData : ResourceGroupAssignmentDefinitionData
    {
        internal String Name;

        /// <summary>
        /// Stored in the Period column, and serialized through PeriodData's own WriteContent
        /// without data flags.
        /// </summary>
        [DataColumnName("Period")]
        internal PeriodData BaseFilterPeriod;

        /// <summary>
        /// Stored in the PrpDataSelectionId column.
        /// </summary>
        [DataColumnName("PrpDataSelectionId")]
        internal EntityId? BaseFilterTaskSelectionId;

        /// <summary>
        /// Elements are this class's DerivativeResource, so each carries a Spread, unlike the base
        /// kind used by AutogroupData.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail1)]
        internal DerivativeResourceDataContainer DerivativeResources;

        internal ResourceGroupAssignmentData() { }


        /*
         * Content Interface.
         */

        protected override void WriteMasterContent(DataUnitWriter writer)
        {
            base.WriteMasterContent(writer);

            writer.Write(this.Name);

            // The period sits between the name and the task selection id, and ReadMasterContent
            // reads in the same order.
            this.BaseFilterPeriod.WriteContent(writer);
            writer.Write(this.BaseFilterTaskSelectionId);
        }
        protected override void ReadMasterContent(DataUnitReader reader)
        {
            base.ReadMasterContent(reader);

            reader.Read(out this.Name);

            this.BaseFilterPeriod.ReadContent(reader);
            reader.Read(out this.BaseFilterTaskSelectionId);
        }
       
        protected override void WriteDerivativeResourceContent(DataUnitWriter writer)
        {
            writer.Write(this.DerivativeResources);
        }
        protected override void ReadDerivativeResourceContent(DataUnitReader reader)
        {
            reader.Read(out this.DerivativeResources);
        }



        /// <summary>
        /// Hides the inherited nested type of the same name and is the element type of this class's
        /// container.
        /// </summary>
        [Serializable]
        public sealed new class DerivativeResource : ResourceGroupAssignmentDefinitionData.DerivativeResource
        {
            internal SpreadData Spread;

            internal DerivativeResource() { }

            protected override void WriteContent(DataUnitWriter writer)
            {
                base.WriteContent(writer);

                // The spread follows the base derivative content, limited to its SpreadInfo
                // section.
                this.Spread.WriteContent(writer, CoreDataFlags.SpreadInfo);
            }
            protected override void ReadContent(DataUnitReader reader)
            {
                base.ReadContent(reader);

                this.Spread.ReadContent(reader, CoreDataFlags.SpreadInfo);
            }
        }
    }
}
