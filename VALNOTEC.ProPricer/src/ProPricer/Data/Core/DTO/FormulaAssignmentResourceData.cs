/*
 * Serializes a formula assignment's resource. After the base content it delegates to the
 * assignment info and then the spread, passing both the entity's data flags so each decides which
 * of its sections to write. Reading calls the same two in the same order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable,
    DataDescriptorType(typeof(ResourceAssignmentIdentityData.IncludeWorksheduleFieldsDescriptor))]
    public sealed class FormulaAssignmentResourceData : CoreEntityData
    {
        internal ResourceAssignmentInfoData ResourceAssignmentInfo;

        internal SpreadData Spread;

        internal FormulaAssignmentResourceData() { }


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Info must come before Spread; changing the order on one side only would misalign the
            // stream.
            this.ResourceAssignmentInfo.WriteContent(writer, this.DataFlags);
            this.Spread.WriteContent(writer, dataFlags);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            this.ResourceAssignmentInfo.ReadContent(reader, this.DataFlags);
            this.Spread.ReadContent(reader, dataFlags);
        }
    }
}
