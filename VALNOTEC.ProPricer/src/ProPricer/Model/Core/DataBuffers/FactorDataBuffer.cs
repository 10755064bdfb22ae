using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="Factor" />.
    /// </summary>
    public sealed class FactorDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
    {
        internal VALNOTEC.ProPricer.Model.AccessTagSet AccessTagSet;
        /// <summary>
        /// Returned by ref so changes go straight to the buffer's field.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get => ref AccessTagSet; }
        private FactorDataBuffer() { }
    }
}
