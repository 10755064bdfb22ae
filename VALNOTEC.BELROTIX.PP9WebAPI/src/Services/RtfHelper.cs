/*
 * Converts rich text between HTML and RTF through a DevExpress RichEditDocumentServer, which is
 * created and disposed on each call. Both extension methods return an empty string for null or
 * empty input.
 */
using System;
using System.Web;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public static class RtfHelper
    {
        
        public static string HtmlToRtf(this string htmlText)
        {
            if (string.IsNullOrEmpty(htmlText))
            {
                return string.Empty;
            }

            using (var rtfControl = CreateRTFControl())
            {
                rtfControl.HtmlText = htmlText;

                return rtfControl.RtfText;
            }
        }

        public static string RtfToHtml(this string rtfText)
        {
            if (string.IsNullOrEmpty(rtfText))
            {
                return string.Empty;
            }

            using (var rtfControl = CreateRTFControl())
            {
                // Input that does not begin with the RTF header is loaded as plain text, so an
                // ordinary string still comes back as HTML.
                if (rtfText.StartsWith(@"{\rtf"))
                {
                    rtfControl.RtfText = rtfText;
                }
                else
                {
                    rtfControl.Text = rtfText;
                }

                return rtfControl.Document.GetHtmlText(rtfControl.Document.Range, null, htmlOptions);
            }
        }

        private static RichEditDocumentServer CreateRTFControl()
        {
            return new RichEditDocumentServer();
        }

        /// <summary>
        /// Shared by every RtfToHtml call. It exports HTML5 with images embedded in the markup,
        /// only the body element, inline CSS properties and HTML list numbering.
        /// </summary>
        private static readonly HtmlDocumentExporterOptions htmlOptions = new HtmlDocumentExporterOptions()
        {
            UseHtml5 = true,
            EmbedImages = true,
            ExportRootTag = ExportRootTag.Body,
            CssPropertiesExportType = CssPropertiesExportType.Inline,
            HtmlNumberingListExportFormat = HtmlNumberingListExportFormat.HtmlFormat
        };
    }
}
