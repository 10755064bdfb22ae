using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// One report in a batch. The report is linked by reference, and Position holds its place in
    /// the batch.
    /// </summary>
    public sealed class BatchReportElementDataBuffer : BODataBuffer
    {
        #region fields

        RegularReport report;
        internal RegularReport Report { get { return report; } set { SetReferenceField(ref report, value); } }
        internal int Position;

        internal string Definition;

        #endregion

        #region constructor

        BatchReportElementDataBuffer() {}

        #endregion
    }
}
