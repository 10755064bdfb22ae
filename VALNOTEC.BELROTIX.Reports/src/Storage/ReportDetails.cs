/*
 * Stored layout bytes and edit permission of one report, identified by display name.
 */
namespace VALNOTEC.BELROTIX.Reports.Storage
{
    public class ReportDetails
    {
        public byte[] Layout { get; set; }
        public string DisplayName { get; set; }
        public bool CanEdit { get; set; }
    }
}
