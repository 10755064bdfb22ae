using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="SummaryFieldTextInfo" />.
    /// </summary>
    public sealed class SummaryFieldTextInfoDataBuffer : BODataBuffer
    {
        private SummaryFieldDefinition field;

        internal SummaryFieldDefinition Field { get => field; set => SetReferenceField(ref field, value); }

        /// <summary>
        /// Private constructor: instances are created elsewhere, not with new from outside this
        /// class.
        /// </summary>
        private SummaryFieldTextInfoDataBuffer() { }
    }
}
