/*
 * Hides group bands whose significant data fields are all zero. This is skipped when the
 * "ShowEmpty" parameter is true or when the report model is not an EstimatorReportModel that
 * allows suppression. It runs at order 21. For each group band that has significant fields, it
 * builds a Visible expression and ANDs it with any existing Visible binding. Fields come from the
 * band's own labels or, when the band is tagged BandSignificantSource followed by a level, from
 * the group header at that level. With group fields, the expression sums over the rows of the
 * current group and its enclosing groups. Without them, it tests each field directly.
 */
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using VALNOTEC.BELROTIX.Estimator.Reports.ReportModels;
using VALNOTEC.BELROTIX.Reports.Processing;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Processing
{
    public class SuppressSignificantDataZerosReportProcessor : IReportProcessor
    {
        public int ProcessingOrder => 21;

        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            var report = context.Report;
            var parameter = ParameterHelper.GetByName(report.Parameters, "ShowEmpty");
            if (parameter != null)
            {
                // The raw parameter value goes through a bool runtime parameter, and its Value
                // decides whether empty groups stay visible.
                var showEmpty = new BoolRuntimeReportParameter(ReportItemDefinitions.ParameterDefinitions.ShowEmpty);
                showEmpty.SetValue(parameter.Value);
                if (showEmpty.Value)
                {
                    return context.OK();
                }
            }

            var reportModel = context.GetReportModel() as EstimatorReportModel;
            if (reportModel == null || !reportModel.AllowSignificantSuppression)
            {
                return context.OK();
            }

            // Where is lazy, so HasSignificantDataFields runs for each band as the loop reaches
            // it.
            var bands = report.AllControls<GroupBand>().Where(b => HasSignificantDataFields(b));
            foreach (var band in bands)
            {
                var expression = CreateExpression(report, band);
                UpdateVisibleExpressionBinding(band, expression);
            }

            return context.OK();
        }
        private GroupHeaderBand GetHeaderBand(XtraReportBase report, GroupBand band)
        {
            if (band is GroupFooterBand)
            {
                // A footer takes the first header with the same Level, or null if there is none.
                return report.AllControls<GroupHeaderBand>().FirstOrDefault(b => b.Level == band.Level);
            }

            return band as GroupHeaderBand;
        }
        private string GetGroupingExpression(XtraReportBase report, GroupHeaderBand headerBand)
        {
            if (headerBand == null || headerBand.GroupFields.Count == 0)
            {
                return string.Empty;
            }
            // Headers with a higher Level are the enclosing groups. Their fields are added so that
            // a row must match every outer group as well as this one.
            var parentHeaderBands = report.AllControls<GroupHeaderBand>().Where(b => b.Level > headerBand.Level && b.GroupFields.Count > 0);
            var groupingExpression = string.Empty;
            var bands = new List<GroupHeaderBand>(parentHeaderBands);
            bands.Add(headerBand);
            foreach (var band in bands)
            {
                foreach (var groupingField in band.GroupFields)
                {
                    if (groupingExpression.HasValue())
                    {
                        groupingExpression += " And ";
                    }
                    // [^.Field] refers to the current group's row. For example, Region and Task
                    // give [^.Region] == [Region] And [^.Task] == [Task].
                    groupingExpression = $"{groupingExpression}[^.{groupingField.FieldName}] == [{groupingField.FieldName}]";
                }
            }
            // The wrapping [] applies the condition as a filter over the data source's rows, and
            // CreateExpression then aggregates those rows.
            groupingExpression = $"[][{groupingExpression}]";

            return groupingExpression;
        }
        private string CreateExpression(XtraReportBase report, GroupBand band)
        {
            var headerBand = GetHeaderBand(report, band);
            var groupingExpression = GetGroupingExpression(report, headerBand);
            // With grouping, the fields are added and summed. For example, Cost and Hours give
            // [][...].Sum([Cost] + [Hours])>0. Without grouping, the result is [Cost]>0 Or
            // [Hours]>0.
            var expressionOp = groupingExpression.HasValue() ? " + " : " Or ";
            var expressionSuffix = groupingExpression.HasValue() ? string.Empty : ">0";
            var fields = GetSignificantFields(report, band);
            var expression = string.Empty;
            foreach (var field in fields)
            {
                if (expression.HasValue())
                {
                    expression += expressionOp;
                }
                expression = $"{expression}[{field}]{expressionSuffix}";
            }
            if (groupingExpression.HasValue())
            {
                expression = $"{groupingExpression}.Sum({expression})>0";
            }

            return expression;
        }
        private void UpdateVisibleExpressionBinding(GroupBand band, string expression)
        {
            var visibleExpressionBinding = band.ExpressionBindings["BeforePrint", "Visible"];
            if (visibleExpressionBinding != null)
            {
                // An existing Visible condition is kept. The band shows only when both it and the
                // new test hold, for example ([Flag]) And ([Cost]>0).
                expression = $"({visibleExpressionBinding.Expression}) And ({expression})";
                band.ExpressionBindings.Remove(visibleExpressionBinding);
            }
            band.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Visible", expression));
        }
        private IEnumerable<string> GetSignificantFields(XtraReportBase report, GroupBand band)
        {
            var result = new List<string>();
            if (band == null)
            {
                return result;
            }

            GroupBand source = null;

            // For a tagged band, a missing or unparsable source level gives null here, and so an
            // empty field list.
            if (HasSignificantSource(band))
            {
                source = GetSourceBand(report, band);
            }
            else
            {
                source = band;
            }

            if (source == null || source.Controls.Count == 0)
            {
                return result;
            }
            foreach (var label in source.AllControls<XRLabel>())
            {
                var tag = label.Tag.ToString();
                if (tag.IsSignificantDataField())
                {
                    // The tag is translated through the map, so every tag that passes
                    // IsSignificantDataField must have an entry, or the indexer throws.
                    result.Add(DataConsts.TagToFieldMap[tag]);
                }
            }

            return result;
        }
        private bool HasSignificantDataFields(GroupBand band)
        {
            if (band == null || band.Controls.Count == 0)
            {
                return false;
            }

            // A tagged band qualifies even without significant labels of its own, provided it has
            // at least one control.
            if (HasSignificantSource(band))
            {
                return true;
            }

            foreach (var label in band.AllControls<XRLabel>())
            {
                if (label.Tag.ToString().IsSignificantDataField())
                {
                    return true;
                }
            }

            return false;
        }
        private bool HasSignificantSource(GroupBand band)
        {
            return band.Tag.ToString().StartsWith("BandSignificantSource");
        }
        private int GetSourceBandLevel(GroupBand sourceBand)
        {
            string tag = sourceBand.Tag.ToString();

            if (!tag.IsPresent())
            {
                return -1;
            }

            // For example, "BandSignificantSource2" leaves "2" and returns level 2. An empty or
            // non-numeric suffix returns -1.
            var levelString = tag.Substring("BandSignificantSource".Length, tag.Length - "BandSignificantSource".Length);
            if (levelString.Length == 0)
            {
                return -1;
            }

            if (int.TryParse(levelString, out int level))
            {
                return level;
            }

            return -1;
        }
        private GroupBand GetSourceBand(XtraReportBase report, GroupBand sourceBand)
        {
            var level = GetSourceBandLevel(sourceBand);
            if (level == -1)
            {
                return null;
            }
            // The first group header with that Level is the source whose labels supply the fields.
            return report.AllControls<GroupHeaderBand>().FirstOrDefault(b => b.Level == level);
        }
    }
}
