namespace VALNOTEC.BELROTIX.Reports.Processing
{
    using DevExpress.XtraReports.UI;

    /// <summary>
    /// Represents report processor that provides opportunity to process a report before load and present.
    /// </summary>
    public interface IReportProcessingService
    {
        /// <summary>
        /// Occurs before a report is loaded.
        /// </summary>
        /// <param name="report">
        ///  The report instance.
        /// </param>
        /// <returns>
        /// A report processing result, indicates how operation was processed e.g OK, Cancel.
        /// </returns>
        ReportProcessingResult Process(XtraReport report);
    }
}
