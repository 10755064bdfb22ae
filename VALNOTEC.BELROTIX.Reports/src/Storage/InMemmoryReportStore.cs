/*
 * Thread-safe in-memory store of report details, keyed by display name.
 */
namespace VALNOTEC.BELROTIX.Reports.Storage
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    public class InMemmoryReportStore : IReportStore
    {
        private ConcurrentDictionary<string, ReportDetails> reports;

        public InMemmoryReportStore()
        {
            this.reports = new ConcurrentDictionary<string, ReportDetails>();
        }

        public void Add(ReportDetails item)
        {
            // An existing name is never overwritten; the first report added under a name is kept.
            // A null DisplayName makes the lookup throw ArgumentNullException.
            if (!this.Contains(item.DisplayName))
            {
                this.reports.TryAdd(item.DisplayName, item);
            }
        }

        public void UpdateLayout(string name, byte[] layout)
        {
            if (!this.Contains(name))
            {
                return;
            }

            var reportInfo = this.GetReport(name);

            // Builds a replacement object rather than changing the stored one, keeping the
            // existing CanEdit flag.
            var newReportInfo = new ReportDetails()
            {
                DisplayName = name,
                Layout = layout,
                CanEdit = reportInfo != null && reportInfo.CanEdit
            };

            // TryUpdate compares against the instance read above, so if another thread replaced
            // the entry in the meantime, this update is dropped without an error.
            this.reports.TryUpdate(name, newReportInfo, reportInfo);
        }

        public bool Contains(string name)
        {
            return this.reports.ContainsKey(name);
        }

        public ReportDetails GetReport(string name)
        {
            if (this.reports.TryGetValue(name, out var info))
            {
                return info;
            }

            return null;
        }

        public IEnumerable<ReportDetails> GetReports()
        {
            // Copies the values into a list so that callers get a snapshot unaffected by later
            // additions.
            return this.reports.Values.ToList();
        }
    }
}
