// Stands in for DevExpress.XtraPrinting (DevExpress.Printing.Core): page info and border kinds, export options,
// and a printed document as pages of positioned text, written out as HTML or as a minimal PDF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace DevExpress.XtraPrinting
{
    public enum PageInfo
    {
        None,
        Number,
        NumberOfTotal,
        DateTime,
        Total
    }

    [Flags]
    public enum BorderSide
    {
        None = 0,
        /// <summary>
        /// This stub has only None and Top, while the DevExpress enum also has Left, Right, Bottom
        /// and All.
        /// </summary>
        Top = 2
    }

    /// <summary>
    /// This stub's class is empty, while DevExpress export options hold settings for each format,
    /// such as Pdf and Html.
    /// </summary>
    public class ExportOptions
    {
    }

    /// <summary>Text printed at a position of a page, in hundredths of an inch from the page's top left corner.</summary>
    public class PageItem
    {
        public PageItem(string text, float x, float y)
        {
            Text = text;
            X = x;
            Y = y;
        }

        public string Text { get; set; }

        public float X { get; }

        public float Y { get; }
    }

    public class Page
    {
        /// <summary>Letter size in hundredths of an inch.</summary>
        public const float Width = 850f;
        public const float Height = 1100f;

        public Page(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public List<PageItem> Items { get; } = new List<PageItem>();

        public string ToHtml()
        {
            var html = new StringBuilder();
            html.Append("<div class=\"page\" style=\"position:relative;width:")
                .Append(Px(Width)).Append("px;height:").Append(Px(Height))
                .Append("px;border:1px solid #ccc;margin:8px auto;font-family:sans-serif;font-size:12px\">");
            foreach (var item in Items)
            {
                html.Append("<div style=\"position:absolute;left:").Append(Px(item.X)).Append("px;top:").Append(Px(item.Y))
                    .Append("px;white-space:pre\">").Append(WebUtility.HtmlEncode(item.Text)).Append("</div>");
            }
            html.Append("</div>");
            return html.ToString();
        }

        private static string Px(float value) => (value * 0.96f).ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class PageList : Collection<Page>
    {
    }

    public static class HtmlDocumentWriter
    {
        public static void Write(string title, IEnumerable<Page> pages, Stream stream)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(title ?? string.Empty)).Append("</title></head><body>");
            foreach (var page in pages)
            {
                html.Append(page.ToHtml());
            }
            html.Append("</body></html>");
            var bytes = new UTF8Encoding(false).GetBytes(html.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>Writes a PDF 1.4 file: one page per document page, text in Helvetica.</summary>
    public static class PdfDocumentWriter
    {
        public static void Write(string title, IList<Page> pages, Stream stream)
        {
            var objects = new List<string>();
            var pageCount = Math.Max(pages.Count, 1);
            // 1 catalog, 2 pages, 3 font, 4 info, then a page and a content object per page
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = new StringBuilder();
            for (var i = 0; i < pageCount; i++)
            {
                kids.Append(5 + i * 2).Append(" 0 R ");
            }
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            objects.Add("<< /Title (" + Escape(title ?? string.Empty) + ") /Producer (DevExpress stand-in) >>");
            for (var i = 0; i < pageCount; i++)
            {
                var content = new StringBuilder();
                if (i < pages.Count)
                {
                    foreach (var item in pages[i].Items)
                    {
                        var x = item.X * 0.72f;
                        var y = (Page.Height - item.Y) * 0.72f - 9f;
                        content.Append("BT /F1 9 Tf ").Append(Number(x)).Append(' ').Append(Number(y))
                            .Append(" Td (").Append(Escape(item.Text)).Append(") Tj ET\n");
                    }
                }
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents "
                    + (6 + i * 2) + " 0 R >>");
                var text = content.ToString();
                objects.Add("<< /Length " + Latin1.GetByteCount(text) + " >>\nstream\n" + text + "endstream");
            }

            var output = new MemoryStream();
            var offsets = new List<long>();
            WriteText(output, "%PDF-1.4\n");
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Length);
                WriteText(output, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            var xref = output.Length;
            var trailer = new StringBuilder();
            trailer.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                trailer.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }
            trailer.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\nstartxref\n")
                .Append(xref).Append("\n%%EOF\n");
            WriteText(output, trailer.ToString());
            output.Position = 0;
            output.CopyTo(stream);
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static void WriteText(Stream stream, string text)
        {
            var bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        private static string Escape(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '(' || c == ')' || c == '\\') result.Append('\\').Append(c);
                else if (c == '\n' || c == '\r') result.Append(' ');
                else if (c > 255) result.Append('?');
                else result.Append(c);
            }
            return result.ToString();
        }
    }
}
