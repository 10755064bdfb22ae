/*
 * Holds report footer text and headline strings for a proposal. Both are stored as passed, so null
 * is allowed and the headline array is shared with the caller.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public class ProposalReportSettingsInfo
    {
        private ProposalReportSettingsInfo(string reportFooter, string[] headLines)
        {
            ReportFooter = reportFooter;
            HeadLines = headLines;
        }

        public string ReportFooter { get; private set; }
        public string[] HeadLines { get; private set; }

        public static class Factory
        {
            public static ProposalReportSettingsInfo Create(string reportFooter, string[] headLines)
            {
                return new ProposalReportSettingsInfo(reportFooter, headLines);
            }
        }
    }

}
