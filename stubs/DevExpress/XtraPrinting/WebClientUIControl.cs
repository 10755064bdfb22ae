// Stands in for DevExpress.XtraPrinting.WebClientUIControl.DataContracts (DevExpress.XtraReports.Web): the viewer's
// build status and page responses.
namespace DevExpress.XtraPrinting.WebClientUIControl.DataContracts
{
    public class DocumentBuildStatus
    {
        public string DocumentId { get; set; }

        public int ProgressPercent { get; set; }

        public bool Completed { get; set; }

        public int PageCount { get; set; }
    }

    public class PageResponse
    {
        public string DocumentId { get; set; }

        public int PageIndex { get; set; }

        public int PageCount { get; set; }

        /// <summary>The page as HTML.</summary>
        public string Content { get; set; }
    }
}
