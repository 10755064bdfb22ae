namespace VALNOTEC.BELROTIX.Reports.Processing
{
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Model;
    using Microsoft.Extensions.DependencyInjection;
    using System;

    /// <summary>
    /// Represents report processor result, provides information how a report processor operation result was performed.
    /// </summary>
    public class ReportProcessorResult
    {
        /// <summary>
        /// Gets or sets whether the result is cancel status.
        /// </summary>
        public bool IsCanceled { get; set; }
    }

    /// <summary>
    /// Represents report processor context.
    /// </summary>
    public class ReportProcessorContext
    {
        private IServiceProvider serviceProvider;
        private ReportModel reportModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportProcessorContext"/> class.
        /// </summary>
        /// <param name="report">A report instance</param>
        /// <param name="serviceProvider">A service provier instance</param>
        public ReportProcessorContext(
            XtraReport report,
            IServiceProvider serviceProvider)
        {
            this.Report = report ?? throw new ArgumentNullException(nameof(report));
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        /// <summary>
        /// Gets a report instance.
        /// </summary>
        public XtraReport Report { get; }

        /// <summary>
        /// Gets report model instance.
        /// </summary>
        /// <returns>
        /// A <see cref="ReportModel"/> instance if <see cref="Report"/> impelements <see cref="IReportModelNameProvider"/>.
        /// Otherwise return null.
        /// </returns>
        public ReportModel GetReportModel()
        {
            // The model is cached only once it is found; a report without a model name provider
            // returns null on every call and is checked again each time.
            if (this.reportModel == null)
            {
                var reportProvider = this.Report as IReportModelNameProvider;
                if (reportProvider == null)
                {
                    return null;
                }

                // Throws if no IReportModelStore is registered, because GetService uses
                // GetRequiredService.
                var store = GetService<IReportModelStore>();
                // A null result from the store is not cached, so the lookup repeats on the next
                // call.
                reportModel = store.Get(reportProvider.ModelName);
            }

            return this.reportModel;
        }

        /// <summary>
        /// Gets requried service.
        /// </summary>
        /// <returns>
        /// An object instance.
        /// </returns>
        public T GetService<T>()
        {
            // Throws InvalidOperationException instead of returning null when the service is
            // missing.
            return this.serviceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// Cancels the current operation.
        /// </summary>
        /// <returns>
        /// A <see cref="ReportProcessorResult"/> with <see cref="ReportProcessorResult.IsCanceled"/> set to true.
        /// </returns>
        public ReportProcessorResult Cancel()
        {
            return new ReportProcessorResult { IsCanceled = true };
        }

        /// <summary>
        /// Gets successful operation result.
        /// </summary>
        /// <returns>
        ///  A <see cref="ReportProcessorResult"/> instance.
        /// </returns>
        public ReportProcessorResult OK()
        {
            return new ReportProcessorResult();
        }
    }
}
