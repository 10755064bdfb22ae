/*
 * Keeps report details by name, with lookup, listing, an existence check, adding, and replacing a
 * report's layout bytes.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Storage {

    public interface IReportStore {

        ReportDetails GetReport(string name);
        IEnumerable<ReportDetails> GetReports();
        bool Contains(string name);
        void Add(ReportDetails item);
        void UpdateLayout(string name, byte[] layout);

    }

}
