namespace VALNOTEC.BELROTIX.Reports.Processing
{
    using DevExpress.XtraReports.UI;
    using System;
    using System.Linq;

    /// <summary>
    /// Represnts default implementation of a report processing service.
    /// </summary>
    public class DefaulReportProcessingService : IReportProcessingService
    {
        private readonly IReportProcessorStore store;
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaulReportProcessingService"/> class.
        /// </summary>
        /// <param name="store">A report processor store instance.</param>
        /// <param name="serviceProvider">A service provider instance.</param>
        public DefaulReportProcessingService(IReportProcessorStore store, IServiceProvider serviceProvider)
        {
            this.store = store ?? throw new ArgumentNullException(nameof(store));
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        /// <summary>
        /// Occurs before a report is loaded.
        /// </summary>
        /// <param name="report">
        ///  The report instance.
        /// </param>
        /// <returns>
        /// A report processing result, indicates how operation was processed e.g OK, Cancel.
        /// </returns>
        public ReportProcessingResult Process(XtraReport report)
        {
            // One context is shared by every processor in a run, so a report model it loads once
            // is reused by the processors after it.
            var context = new ReportProcessorContext(report, this.serviceProvider);
            // Processors run in ascending ProcessingOrder; ties keep the order the store yields
            // them, since OrderBy is a stable sort.
            foreach (var processor in store.GetAll().OrderBy(p => p.ProcessingOrder))
            {
                // The first processor that cancels stops the loop, so processors later in the
                // order never run for this report.
                if (processor.Process(context).IsCanceled)
                {
                    return ReportProcessingResult.Cancel;
                }
            }

            return ReportProcessingResult.OK;
        }
    }
}
