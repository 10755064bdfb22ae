/*
 * Stores report layouts for the web designer and viewer in an IReportStore, using a report's
 * display name as its URL. Layouts are saved as XML bytes and read back as stored. Every URL
 * counts as valid and writable. Saving a new report adds "_1" to its name until the name is not
 * taken. Saving an existing report only replaces its layout and requires the name to exist
 * already.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALNOTEC.BELROTIX.Reports.Storage
{

    public class ReportStorage : ReportStorageWebExtension
    {

        private readonly IReportStore store;

        public ReportStorage(IReportStore store)
        {
            this.store = store;
        }

        public override bool CanSetData(string url) => true;

        public override bool IsValidUrl(string url) => true;

        public override byte[] GetData(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                // An empty or null URL returns an empty byte array and does not touch the store.
                return new byte[] { };
            }

            var report = store.GetReport(url);
            if (report is null)
            {
                throw new ReportNotFoundException(url);
            }
            return report.Layout;
        }

        public override Dictionary<string, string> GetUrls()
        {
            // Display names serve as both the key and the shown name, so two reports with the same
            // display name make ToDictionary throw.
            return store.GetReports().ToDictionary(
                 x => x.DisplayName,
                 y => y.DisplayName
             );
        }

        public override void SetData(XtraReport report, string url)
        {
            SetDataInternal(report, url, false);
        }

        public override string SetNewData(XtraReport report, string defaultUrl)
        {
            // For example, if "Sales" is taken the name becomes "Sales_1", and if that is also
            // taken it becomes "Sales_1_1".
            while (store.Contains(defaultUrl))
            {
                defaultUrl += "_1";
            }
            SetDataInternal(report, defaultUrl, true);
            return defaultUrl;
        }

        private void SetDataInternal(XtraReport report, string url, bool isNewOne)
        {
            // Updates only go to reports that already exist, and an unknown URL throws
            // ReportNotFoundException.
            if (!isNewOne)
            {
                if (!store.Contains(url))
                {
                    throw new ReportNotFoundException(url);
                }
            }

            using (var stream = new MemoryStream())
            {
                report.SaveLayoutToXml(stream);
                var layout = stream.ToArray();

                // The details object is only used by Add. For updates, only the layout bytes go to
                // the store.
                var details = new ReportDetails
                {
                    DisplayName = url,
                    Layout = layout
                };
                if (isNewOne)
                {
                    store.Add(details);
                }
                else
                {
                    store.UpdateLayout(url, layout);
                }
            }
        }
    }
}
