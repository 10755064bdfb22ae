namespace VALNOTEC.BELROTIX.Reports.Processing
{
    /// <summary>
    /// Represents report processor object.
    /// </summary>
    public interface IReportProcessor
    {
        /// <summary>
        /// Get report processing order.
        /// </summary>
        int ProcessingOrder { get; }

        /// <summary>
        /// Processe a report.
        /// </summary>
        /// <param name="context">A report processor context.</param>
        /// <returns>
        /// An <see cref="ReportProcessorResult"/> instance.
        /// </returns>
        ReportProcessorResult Process(ReportProcessorContext context);
    }
}
