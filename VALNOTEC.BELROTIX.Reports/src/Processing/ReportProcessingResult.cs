namespace VALNOTEC.BELROTIX.Reports.Processing
{
    /// <summary>
    /// Represents a result that a report processing service returns.
    /// </summary>
    public enum ReportProcessingResult
    {
        /// <summary>
        /// Indicates an expected result.
        /// </summary>
        OK,

        /// <summary>
        /// Indicates cancel result.
        /// </summary>
        Cancel
    }
}
