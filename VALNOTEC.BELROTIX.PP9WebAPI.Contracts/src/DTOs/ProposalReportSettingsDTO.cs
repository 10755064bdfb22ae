/*
 * Report footer text and an array of headline strings for a proposal.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ProposalReportSettingsDTO
    {
        public string ReportFooter;
        public string[] HeadLines;
    }
}
