/*
 * Applies the chosen PageNumbering value to every XRPageInfo control whose Tag matches
 * PageNumbering, and leaves the report unchanged when it has no such parameter.
 */
using VALNOTEC.BELROTIX.Reports.Processing;

using DevExpress.Data;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters {

  public class PageNumberingReportProcessor : IReportProcessor {

    public int ProcessingOrder => 40;

    public ReportProcessorResult Process(ReportProcessorContext context) {
      XtraReport rpt = context.Report;
      IParameter pn = rpt.Parameters.GetByName("PageNumbering");
      if (pn == null) {
        return context.OK();
      }
      // The value is parsed from its string form and cast through byte, so lookup value 2 becomes
      // PageNumberingTypes value 2.
      var pageNumbering = (PageNumberingTypes)(byte)int.Parse(pn.Value.ToString());
      foreach (var pageInfo in rpt.AllControls<XRPageInfo>()) {
        if (pageInfo.Tag.ToString().IsMatch("PageNumbering")) {
          pageInfo.PageInfo = pageNumbering.MapToPageInfo();
        }
      }
      return context.OK();
    }

  }

}
