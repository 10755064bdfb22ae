namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Model;
    using System.Threading.Tasks;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an interaface that configures a report parameters.
    /// </summary>
    public interface IReportParametersConfiguration
    {
        /// <summary>
        /// Configures report parameters.
        /// </summary>
        /// <param name="report">
        ///  A report instance.
        /// </param>
        /// <param name="model">A report model.</param>
        /// <param name="settings">Report settings</param>
        Task Configure(XtraReport report, ReportModel model, Dictionary<string, string> settings);
    }
}
