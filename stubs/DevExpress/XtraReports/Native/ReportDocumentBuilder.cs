// Stands in for the document creation of DevExpress.XtraReports (XtraReport.CreateDocument): prints the report's
// bands for its data rows (report header, group headers by level, detail, detail reports, group footers, report
// footer), evaluates the BeforePrint expression bindings and summaries, raises the print events, and lays the
// printed labels out on pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native
{
    public class ReportDocumentBuilder
    {
        private const float TopMargin = 50f;
        private const float BottomMargin = 50f;
        private const float DefaultBandHeight = 25f;

        private readonly XtraReport report;
        private readonly List<Page> pages = new List<Page>();
        private readonly List<Tuple<PageItem, XRPageInfo, int>> pageInfoItems = new List<Tuple<PageItem, XRPageInfo, int>>();
        private readonly Dictionary<XRControl, Tuple<string, bool>> designState = new Dictionary<XRControl, Tuple<string, bool>>();
        private readonly Dictionary<string, CriteriaOperator> expressions = new Dictionary<string, CriteriaOperator>();
        private Page page;
        private float y;

        public ReportDocumentBuilder(XtraReport report)
        {
            this.report = report;
        }

        public IList<Page> Build()
        {
            if (!report.OnBeforePrint())
            {
                return pages;
            }

            foreach (var control in report.AllControls<XRControl>())
            {
                designState[control] = Tuple.Create(control.Text, control.Visible);
            }

            try
            {
                var rows = EvaluatorRows.For(GetData(report.DataSource, report.DataMember));
                var root = new EvaluatorContext(rows, null, null)
                {
                    ParameterResolver = name => report.Parameters[name]?.Value,
                    ValueResolver = ResolveCalculatedField
                };
                var all = rows.Rows.Cast<object>().Select(r => root.CreateChild(rows, r)).ToList();

                NewPage();
                PrintBands<ReportHeaderBand>(report, all.FirstOrDefault() ?? root, all);
                PrintBody(report, rows, root, all);
                PrintBands<ReportFooterBand>(report, all.LastOrDefault() ?? root, all);
                FinishPage();

                foreach (var item in pageInfoItems)
                {
                    item.Item1.Text = FormatPageInfo(item.Item2, item.Item3, pages.Count);
                }
            }
            finally
            {
                foreach (var state in designState)
                {
                    state.Key.Text = state.Value.Item1;
                    state.Key.Visible = state.Value.Item2;
                }
            }

            return pages;
        }

        /// <summary>A calculated field's value for a row: from its GetValue handlers, or else its expression.</summary>
        public static object EvaluateCalculatedField(XtraReport report, CalculatedField field, object row)
        {
            if (field.HasGetValueHandlers)
            {
                return field.RaiseGetValue(row);
            }
            if (string.IsNullOrEmpty(field.Expression))
            {
                return null;
            }
            var rows = EvaluatorRows.For(GetData(report.DataSource, report.DataMember));
            return CriteriaOperator.Parse(field.Expression)?.Evaluate(new EvaluatorContext(rows, row, null)
            {
                ParameterResolver = name => report.Parameters[name]?.Value
            });
        }

        private Tuple<bool, object> ResolveCalculatedField(object row, string name)
        {
            var field = report.CalculatedFields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return field == null ? Tuple.Create(false, (object)null) : Tuple.Create(true, EvaluateCalculatedField(report, field, row));
        }

        private static object GetData(object dataSource, string dataMember)
        {
            if (dataSource is ObjectDataSource ods)
            {
                dataSource = ods.GetDataObject();
                if (string.IsNullOrEmpty(dataMember))
                {
                    dataMember = ods.DataMember;
                }
            }
            if (dataSource == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(dataMember))
            {
                var owner = EvaluatorRows.For(dataSource);
                var descriptor = owner.Properties?.Find(dataMember, true);
                if (descriptor != null && owner.Rows.Count > 0)
                {
                    return descriptor.GetValue(owner.Rows[0]);
                }
            }
            return dataSource;
        }

        private void PrintBody(XtraReportBase container, EvaluatorRows rows, EvaluatorContext parent, List<EvaluatorContext> all)
        {
            var headers = container.Bands.OfType<GroupHeaderBand>().OrderByDescending(b => b.Level).ToList();
            IEnumerable<EvaluatorContext> ordered = all;
            IOrderedEnumerable<EvaluatorContext> sorted = null;
            foreach (var field in headers.SelectMany(h => h.GroupFields))
            {
                var name = field.FieldName;
                Func<EvaluatorContext, object> key = c => c.GetValue(name);
                var comparer = Comparer<object>.Create(EvaluatorContext.Compare);
                if (field.SortOrder == XRColumnSortOrder.None) continue;
                var descending = field.SortOrder == XRColumnSortOrder.Descending;
                sorted = sorted == null
                    ? (descending ? ordered.OrderByDescending(key, comparer) : ordered.OrderBy(key, comparer))
                    : (descending ? sorted.ThenByDescending(key, comparer) : sorted.ThenBy(key, comparer));
            }
            var list = (sorted ?? ordered).ToList();
            if (rows.Rows.Count == 0 && container is XtraReport && container.DataSource == null)
            {
                list.Add(parent);
            }

            PrintPageHeader(container, list.FirstOrDefault() ?? parent);
            PrintGroups(container, headers, 0, list);
        }

        private void PrintGroups(XtraReportBase container, List<GroupHeaderBand> headers, int index, List<EvaluatorContext> rows)
        {
            if (index == headers.Count)
            {
                foreach (var row in rows)
                {
                    SetCurrentRow(container, row);
                    PrintBands<DetailBand>(container, row, new List<EvaluatorContext> { row });
                    foreach (var detailReport in container.Bands.OfType<DetailReportBand>().OrderBy(b => b.Level))
                    {
                        var childRows = EvaluatorRows.For(string.IsNullOrEmpty(detailReport.DataMember)
                            ? GetData(detailReport.DataSource, null)
                            : row.GetValue(detailReport.DataMember));
                        var children = childRows.Rows.Cast<object>().Select(r => row.CreateChild(childRows, r)).ToList();
                        PrintBands<ReportHeaderBand>(detailReport, children.FirstOrDefault() ?? row, children);
                        PrintBody(detailReport, childRows, row, children);
                        PrintBands<ReportFooterBand>(detailReport, children.LastOrDefault() ?? row, children);
                    }
                }
                return;
            }

            if (rows.Count == 0)
            {
                return;
            }

            var header = headers[index];
            var footer = container.Bands.OfType<GroupFooterBand>().FirstOrDefault(f => f.Level == header.Level);
            foreach (var group in Partition(header, rows))
            {
                SetCurrentRow(container, group[0]);
                PrintBand(header, group[0], group);
                PrintGroups(container, headers, index + 1, group);
                SetCurrentRow(container, group[group.Count - 1]);
                if (footer != null)
                {
                    PrintBand(footer, group[group.Count - 1], group);
                }
            }
        }

        private static IEnumerable<List<EvaluatorContext>> Partition(GroupHeaderBand header, List<EvaluatorContext> rows)
        {
            var fields = header.GroupFields.Select(f => f.FieldName).ToList();
            List<EvaluatorContext> current = null;
            object[] currentKey = null;
            foreach (var row in rows)
            {
                var key = fields.Select(row.GetValue).ToArray();
                if (current == null || !KeysEqual(currentKey, key))
                {
                    if (current != null) yield return current;
                    current = new List<EvaluatorContext>();
                    currentKey = key;
                }
                current.Add(row);
            }
            if (current != null) yield return current;
        }

        private static bool KeysEqual(object[] left, object[] right)
        {
            for (var i = 0; i < left.Length; i++)
            {
                if (EvaluatorContext.Compare(left[i], right[i]) != 0) return false;
            }
            return true;
        }

        private static void SetCurrentRow(XtraReportBase container, EvaluatorContext row)
        {
            container.CurrentRow = row.Row;
            container.CurrentRowProperties = row.Owner?.Properties;
        }

        private void PrintPageHeader(XtraReportBase container, EvaluatorContext row)
        {
            if (container is XtraReport)
            {
                PrintBands<PageHeaderBand>(container, row, row?.Owner == null ? null : row.Owner.Rows.Cast<object>().Select(r => row.Parent?.CreateChild(row.Owner, r) ?? row).ToList());
            }
        }

        private void PrintBands<T>(XtraReportBase container, EvaluatorContext row, List<EvaluatorContext> scope) where T : Band
        {
            foreach (var band in container.Bands.OfType<T>())
            {
                if (row != null && row.Row != null)
                {
                    SetCurrentRow(container, row);
                }
                PrintBand(band, row, scope);
            }
        }

        private void PrintBand(Band band, EvaluatorContext row, List<EvaluatorContext> scope)
        {
            if (!ApplyBindings(band, row, scope) || !band.Visible || !band.OnBeforePrint() || !band.Visible)
            {
                return;
            }

            var height = band.HeightF > 0 ? band.HeightF : DefaultBandHeight;
            if (y + height > Page.Height - BottomMargin && page.Items.Count > 0)
            {
                FinishPage();
                NewPage();
            }

            var top = y;
            PrintControls(band.Controls, row, scope, top);
            y = top + height;

            foreach (var subBand in band.SubBands)
            {
                PrintBand(subBand, row, scope);
            }
        }

        private void PrintControls(IEnumerable<XRControl> controls, EvaluatorContext row, List<EvaluatorContext> scope, float top)
        {
            foreach (var control in controls)
            {
                if (!ApplyBindings(control, row, scope) || !control.OnBeforePrint() || !control.Visible)
                {
                    continue;
                }

                if (control is XRPageInfo pageInfo)
                {
                    var item = new PageItem(string.Empty, control.LocationF.X, top + control.LocationF.Y);
                    page.Items.Add(item);
                    pageInfoItems.Add(Tuple.Create(item, pageInfo, pages.Count + 1));
                }
                else if (!string.IsNullOrEmpty(control.Text))
                {
                    page.Items.Add(new PageItem(control.Text, control.LocationF.X, top + control.LocationF.Y));
                }

                PrintControls(control.Controls, row, scope, top + control.LocationF.Y);
            }
        }

        /// <summary>Resets the control to its design state and applies its BeforePrint bindings.</summary>
        private bool ApplyBindings(XRControl control, EvaluatorContext row, List<EvaluatorContext> scope)
        {
            if (designState.TryGetValue(control, out var state))
            {
                control.Text = state.Item1;
                control.Visible = state.Item2;
            }

            var label = control as XRLabel;
            foreach (var binding in control.ExpressionBindings.ToList())
            {
                if (!string.Equals(binding.EventName, "BeforePrint", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(binding.Expression))
                {
                    continue;
                }

                var context = row ?? new EvaluatorContext(new EvaluatorRows(new object[0], null), null, null)
                {
                    ParameterResolver = name => report.Parameters[name]?.Value,
                    ValueResolver = ResolveCalculatedField
                };
                context.SummaryScope = label?.Summary == null
                    ? scope
                    : (label.Summary.Running == SummaryRunning.None && row != null ? new List<EvaluatorContext> { row } : scope);
                var value = Parse(binding.Expression).Evaluate(context);

                switch (binding.PropertyName)
                {
                    case "Text":
                        if (label != null)
                        {
                            label.Value = value;
                            label.Summary?.SetResult(value);
                            label.Text = Format(label.TextFormatString, value);
                        }
                        else
                        {
                            control.Text = EvaluatorContext.ToText(value);
                        }
                        break;
                    case "Visible":
                        control.Visible = EvaluatorContext.ToBoolean(value);
                        break;
                    case "ForeColor":
                        control.ForeColor = value is Color color ? color : Color.FromName(EvaluatorContext.ToText(value));
                        break;
                }
            }
            return true;
        }

        private CriteriaOperator Parse(string expression)
        {
            if (!expressions.TryGetValue(expression, out var parsed))
            {
                parsed = CriteriaOperator.Parse(expression);
                expressions[expression] = parsed;
            }
            return parsed;
        }

        private static string Format(string format, object value)
        {
            if (string.IsNullOrEmpty(format))
            {
                return EvaluatorContext.ToText(value);
            }
            return string.Format(CultureInfo.CurrentCulture, format, value);
        }

        private static string FormatPageInfo(XRPageInfo info, int number, int total)
        {
            switch (info.PageInfo)
            {
                case PageInfo.None: return string.Empty;
                case PageInfo.Number: return Format(info.TextFormatString, number);
                case PageInfo.Total: return Format(info.TextFormatString, total);
                case PageInfo.DateTime: return Format(info.TextFormatString, DateTime.Now);
                default:
                    return string.IsNullOrEmpty(info.TextFormatString)
                        ? number + " / " + total
                        : string.Format(CultureInfo.CurrentCulture, info.TextFormatString, number, total);
            }
        }

        private void NewPage()
        {
            page = new Page(pages.Count);
            y = TopMargin;
        }

        private void FinishPage()
        {
            foreach (var band in report.Bands.OfType<PageFooterBand>())
            {
                var saved = y;
                y = Page.Height - BottomMargin - (band.HeightF > 0 ? band.HeightF : DefaultBandHeight);
                PrintBand(band, null, null);
                y = saved;
            }
            pages.Add(page);
        }
    }
}
