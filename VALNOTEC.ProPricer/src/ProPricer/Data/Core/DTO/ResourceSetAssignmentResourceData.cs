/*
 * Serializes one resource entry of a set assignment: assignment info with all sections, then its
 * factor, then its learning curve assignment, read back in the same order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable,
    DataDescriptorType(typeof(ResourceAssignmentIdentityData.IncludeWorksheduleFieldsDescriptor))]
    public struct ResourceSetAssignmentResourceData : IDataUnit
    {
        internal ResourceAssignmentInfoData AssignmentInfo;
        internal Double Factor;
        internal LearningCurveAssignmentData LearningCurve;


        /*
         * Content Interface.
         */

        public void WriteContent(DataUnitWriter writer)
        {
            // CoreDataFlags.All is fixed here, so the entry's layout does not depend on the owning
            // assignment's flags.
            this.AssignmentInfo.WriteContent(writer, CoreDataFlags.All);
            writer.Write(this.Factor);
            this.LearningCurve.WriteContent(writer);
        }
        public void ReadContent(DataUnitReader reader)
        {
            this.AssignmentInfo.ReadContent(reader, CoreDataFlags.All);
            reader.Read(out this.Factor);
            this.LearningCurve.ReadContent(reader);
        }
    }
}
