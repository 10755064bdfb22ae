using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="EscalationRateTable" />.
    /// </summary>
    public sealed class EscalationRateTableDataBuffer : RateTableDataBuffer
    {
        /// <summary>
        /// No fields of its own; all state lives in RateTableDataBuffer.
        /// </summary>
        private EscalationRateTableDataBuffer() { }
    }
}
