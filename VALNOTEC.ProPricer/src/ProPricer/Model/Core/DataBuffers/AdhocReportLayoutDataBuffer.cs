/*
 * Data buffer that keeps an ad hoc report layout's definition string with the standard buffer
 * fields.
 */
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class AdhocReportLayoutDataBuffer : BOStandardDataBuffer
    {
        internal string Definition;

        internal AdhocReportLayoutDataBuffer() {}
    }
}
