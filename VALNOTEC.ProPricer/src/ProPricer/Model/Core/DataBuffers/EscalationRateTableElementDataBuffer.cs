using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="EscalationRateTableElement" />.
    /// </summary>
    public sealed class EscalationRateTableElementDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
    {
        /// <summary>
        /// Nullable, so the effective date may be left unset.
        /// </summary>
        internal TimeFrame? EffectiveDate;

        internal AccessTagSet AccessTagSet;

        /// <summary>
        /// Returned by ref so changes go straight to the field.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get => ref AccessTagSet; }

        private EscalationRateTableElementDataBuffer() { }
    }
}
