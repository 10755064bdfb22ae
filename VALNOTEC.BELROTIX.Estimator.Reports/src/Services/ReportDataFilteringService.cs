using VALNOTEC.BELROTIX.Estimator.Reports.Data;
using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Services
{
    using DevExpress.XtraReports.UI;

    public class ReportDataFilteringService : DefaultReportDataFilteringService, IReportDataFilteringService
    {
        /// <summary>
        /// The filter text comes from the DataFilter parameter; null when the parameter is absent
        /// or has no value.
        /// </summary>
        protected override string? GetFilterExpression(XtraReport report, IDataContext dataContext)
        {
            var estimatorContext = dataContext.ToEstimatorContext();

            return estimatorContext
                .GetParameter<TextRuntimeReportParameter>("DataFilter")?
                .Value;
        }

        protected override string GetTarget(XtraReport report, IDataContext dataContext)
        {
            // Every report applies its filter to the same fixed target name.
            return "DataFilterTarget";
        }

        /// <summary>
        /// Report exceptions pass through unchanged; any other failure is reported as a validation
        /// error on DataFilter, keeping the source message.
        /// </summary>
        protected override ReportException? TranslatedException(Exception source)
        {
            if (source is ReportException re) return re;
            return new ParameterValidationReportException("DataFilter", source.Message);
        }
    }
}
