/*
 * Buffers one SummaryFieldDefinition reference, which the setter stores through the base class's
 * SetReferenceField rather than by direct assignment.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class SectionBInfoDataBuffer : BODataBuffer
    {
        SummaryFieldDefinition summaryField;

        internal SummaryFieldDefinition SummaryField
        {
            get { return this.summaryField; }
            set { this.SetReferenceField<SummaryFieldDefinition>(ref this.summaryField, value); }
        }

        internal SectionBInfoDataBuffer()
        {
        }
    }
}
