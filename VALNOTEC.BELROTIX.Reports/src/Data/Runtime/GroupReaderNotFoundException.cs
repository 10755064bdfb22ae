
/*
 * Raised when no reader exists for a data group, as an unexpected runtime-data error.
 */
namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public class GroupReaderNotFoundException : ReportException {

        public GroupReaderNotFoundException()
            : base(ReportErrorCode.Unexpected, ReportErrorSource.RuntimeData, "Data group reader not found.") { }

    }

}
