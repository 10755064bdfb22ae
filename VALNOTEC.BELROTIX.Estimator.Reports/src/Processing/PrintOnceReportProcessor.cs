/*
 * Lets bands tagged "PrintOnce" print only the first time they are reached. Process attaches a
 * BeforePrint handler and creates a new name dictionary, but only when tagged bands exist. The
 * handler records each band's Name on its first print and cancels every later print of that name.
 * Two bands that share a Name therefore count as one.
 */
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Reports.Processing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    public class PrintOnceReportProcessor : IReportProcessor
    {
        /// <summary>
        /// This is keyed by band Name. The value repeats the key and is never read.
        /// </summary>
        private Dictionary<string, string> printedBands;

        public int ProcessingOrder => 100;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            var bands = context.Report.AllControls<Band>().Where(f => f.Tag != null && f.Tag.ToString().IsMatch("PrintOnce"));
            if (!bands.Any())
            {
                return context.OK();
            }

            printedBands = new Dictionary<string, string>();
            foreach (var band in bands)
            {
                band.BeforePrint += Band_BeforePrint;
            }

            return context.OK();
        }

        private void Band_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            var band = sender as Band;
            if (band != null)
            {
                if (printedBands.ContainsKey(band.Name))
                {
                    // Cancelling BeforePrint stops this occurrence of the band from printing.
                    e.Cancel = true;
                }
                else
                {
                    printedBands.Add(band.Name, band.Name);
                }
            }
        }
    }
}
