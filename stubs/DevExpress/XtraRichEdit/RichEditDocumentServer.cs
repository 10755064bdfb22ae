// Stands in for the DevExpress rich-edit document server (DevExpress.RichEdit.Core): a document loaded from RTF, HTML
// or plain text, given back as RTF or HTML. RTF to HTML hands on to RtfPipe; HTML and plain text to RTF are written
// here (paragraphs, line breaks, bold, italic, underline, list items).
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;

namespace DevExpress.XtraRichEdit
{
    public class RichEditDocumentServer : IDisposable
    {
        public RichEditDocumentServer()
        {
            Document = new Document();
        }

        public Document Document { get; }

        public string RtfText
        {
            get => Document.Rtf;
            set => Document.Rtf = value ?? string.Empty;
        }

        public string HtmlText
        {
            set => Document.Rtf = HtmlToRtfConverter.Convert(value ?? string.Empty);
        }

        public string Text
        {
            set => Document.Rtf = HtmlToRtfConverter.FromPlainText(value ?? string.Empty);
        }

        public void Dispose()
        {
        }
    }

    internal static class HtmlToRtfConverter
    {
        private const string Header = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Times New Roman;}}\pard ";

        public static string FromPlainText(string text)
        {
            var rtf = new StringBuilder(Header);
            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0) rtf.Append(@"\par ");
                AppendText(rtf, lines[i]);
            }
            return rtf.Append('}').ToString();
        }

        public static string Convert(string html)
        {
            var rtf = new StringBuilder(Header);
            var body = Regex.Match(html, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (body.Success) html = body.Groups[1].Value;
            html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var paragraphOpen = false;
            foreach (Match token in Regex.Matches(html, @"<(/?)([a-zA-Z0-9]+)[^>]*?(/?)>|[^<]+|<"))
            {
                if (!token.Groups[2].Success)
                {
                    var text = Regex.Replace(WebUtility.HtmlDecode(token.Value), @"\s+", " ");
                    if (text.Trim().Length == 0 && !paragraphOpen) continue;
                    AppendText(rtf, text);
                    paragraphOpen = true;
                    continue;
                }

                var closing = token.Groups[1].Value == "/";
                switch (token.Groups[2].Value.ToLowerInvariant())
                {
                    case "b":
                    case "strong": rtf.Append(closing ? @"\b0 " : @"\b "); break;
                    case "i":
                    case "em": rtf.Append(closing ? @"\i0 " : @"\i "); break;
                    case "u": rtf.Append(closing ? @"\ulnone " : @"\ul "); break;
                    case "br": rtf.Append(@"\line "); break;
                    case "li":
                        if (!closing)
                        {
                            if (paragraphOpen) rtf.Append(@"\par ");
                            rtf.Append(@"\bullet  ");
                            paragraphOpen = true;
                        }
                        break;
                    case "p":
                    case "div":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                    case "ul":
                    case "ol":
                    case "tr":
                        if (paragraphOpen)
                        {
                            rtf.Append(@"\par ");
                            paragraphOpen = false;
                        }
                        break;
                    case "td":
                    case "th":
                        if (closing) rtf.Append(@"\tab ");
                        break;
                }
            }
            return rtf.Append('}').ToString();
        }

        private static void AppendText(StringBuilder rtf, string text)
        {
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                else if (c == '\t') rtf.Append(@"\tab ");
                else if (c > 127) rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else rtf.Append(c);
            }
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public interface IUriProvider
    {
    }

    public class DocumentRange
    {
        internal DocumentRange(Document document)
        {
            Document = document;
        }

        internal Document Document { get; }
    }

    public class Document
    {
        private static bool encodingsRegistered;

        internal string Rtf { get; set; } = string.Empty;

        public DocumentRange Range => new DocumentRange(this);

        public string GetHtmlText(DocumentRange range, IUriProvider provider, HtmlDocumentExporterOptions options)
        {
            if (!encodingsRegistered)
            {
#if NET
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
#endif
                encodingsRegistered = true;
            }

            var html = Rtf.Length == 0 ? string.Empty : RtfPipe.Rtf.ToHtml(Rtf);
            switch (options?.ExportRootTag ?? ExportRootTag.Html)
            {
                case ExportRootTag.Body:
                    return "<body>" + html + "</body>";
                default:
                    return "<html><body>" + html + "</body></html>";
            }
        }
    }
}

namespace DevExpress.XtraRichEdit.Export
{
    public class HtmlDocumentExporterOptions
    {
        public bool UseHtml5 { get; set; }

        public bool EmbedImages { get; set; }

        public ExportRootTag ExportRootTag { get; set; } = ExportRootTag.Html;

        public CssPropertiesExportType CssPropertiesExportType { get; set; }

        public HtmlNumberingListExportFormat HtmlNumberingListExportFormat { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.Export.Html
{
    public enum ExportRootTag
    {
        Html,
        Body
    }

    public enum CssPropertiesExportType
    {
        Style,
        Link,
        Inline
    }

    public enum HtmlNumberingListExportFormat
    {
        PlainTextFormat,
        HtmlFormat
    }
}
