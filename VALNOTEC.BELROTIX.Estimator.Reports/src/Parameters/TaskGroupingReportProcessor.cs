using System;
using System.Collections.Generic;
using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using VALNOTEC.BELROTIX.Reports.Processing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    using DevExpress.XtraReports.UI;

    using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
    using VALNOTEC.BELROTIX.Reports.Parameters;
    using VALNOTEC.BELROTIX.Reports.Processing;

    /// <summary>
    /// Regroups the report's task grouping headers by summary and labels them
    /// with the name of the selected task grouping.
    /// </summary>
    public class TaskGroupingReportProcessor : IReportProcessor
    {
        /// <summary>
        /// Gets the order of this processor when processing reports.
        /// </summary>
        public int ProcessingOrder
        {
            // Runs before the title processor, which returns 100, assuming lower values run first.
            get { return 10; }
        }

        /// <summary>
        /// Processes the specified report.
        /// </summary>
        /// <param name="context">The context.</param>
        public ReportProcessorResult Process(ReportProcessorContext context)
        {
            XtraReport report = context.Report;
            DevExpress.Data.IParameter rawParameter = ParameterHelper.GetByName(report.Parameters, "TaskGrouping");

            // If task grouping doesn't exist, there's nothing to do here
            if (rawParameter == null)
            {
                return context.OK();
            }

            // Extract task grouping position
            TaskGroupingParameter taskGroupingParameter = new TaskGroupingParameter(ReportItemDefinitions.ParameterDefinitions.TaskGrouping);
            taskGroupingParameter.SetValue(rawParameter.Value);
            int selectedTaskGroupingPosition = taskGroupingParameter.Position;
            // A fresh map per report, so sort keys from an earlier run never carry over.
            this.sortValues = new Dictionary<string, int>();

            // Get the report's data source structure
            RuntimeDataSource dataSource = DataUtils.GetRunTimeData(rawParameter as Parameter);

            // Get the report structure
            IEnumerable<GroupHeaderBand> headers = report.AllControls<GroupHeaderBand>();
            // Can be null when the report has no runtime data. The calculated field below then
            // reads its name without a check.
            DataGroupDescriptor leafDescriptor = DataUtils.GetRunTimeData(report)?.Structure.GetLastChild();

            // Iterate through all of the group headers that have "TaskGrouping" in their tag
            foreach (GroupHeaderBand header in headers)
            {
                if (header.Tag.ToString().IsMatch("TaskGrouping"))
                {
                    // The field is added once per matching header, so two tagged headers give two
                    // fields both named "SummarySort".
                    CalculatedField newCalculatedField = new CalculatedField() { DataMember = leafDescriptor.Name, Expression = "[Summary]", FieldType = FieldType.String, Name = "SummarySort" };
                    newCalculatedField.GetValue += this.CalculatedField_GetValue;
                    report.CalculatedFields.Add(newCalculatedField);

                    // Any designer grouping is replaced: headers group by summary type first, then
                    // by the summary's first row position.
                    header.GroupFields.Clear();
                    header.GroupFields.Add(new GroupField("SummaryType", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending));
                    header.GroupFields.Add(new GroupField("SummarySort", DevExpress.XtraReports.UI.XRColumnSortOrder.Ascending));

                    // Iterate through the "TaskGroupingLabel" labels in the report
                    IEnumerable<XRLabel> labelControls = header.AllControls<XRLabel>();
                    DataField proposalIdField = dataSource.Data.Group.GetField("TaskCustomFieldProposalId");
                    // The task grouping record is looked up within the selected proposal only,
                    // matched by position.
                    string proposalId = ParameterHelper.GetByName(report.Parameters, "ProposalSelection").Value.ToString();
                    DataField taskGroupRecordPositionField = dataSource.Data.Group.GetField("TaskCustomFieldPosition");
                    RuntimeGroupData taskGroupData = dataSource.Data.FilterBy(proposalIdField, proposalId).GetBy(taskGroupRecordPositionField, selectedTaskGroupingPosition);
                    if (taskGroupData != null)
                    {
                        DataField taskGroupNameField = dataSource.Data.Group.GetField("TaskCustomFieldName");
                        if (taskGroupNameField != null)
                        {
                            DataValue taskGroupName = taskGroupData.Values[taskGroupNameField];
                            if (taskGroupName.Type == DataValueType.Text)
                            {
                                foreach (XRLabel label in labelControls)
                                {
                                    if (label.Tag.ToString().IsMatch("TaskGroupingLabel"))
                                    {
                                        label.ExpressionBindings.Clear();
                                        // Single quotes are doubled so the grouping name stays one
                                        // string literal. For example, Bob's becomes 'Bob''s'.
                                        string expression = $"'{taskGroupName.ToText()?.Replace("'", "''")}' + ': ' + [SummaryName] + Iif(Len([SummaryDescription])>0, ' - ' + [SummaryDescription],'')";
                                        label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Everything's ok, indicate so!
            return context.OK();
        }

        /// <summary>
        /// Labels should be sorted by the `SummaryType`, then the order in which they appear in the data set.
        /// This handles that sorting for us.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CalculatedField_GetValue(object sender, GetValueEventArgs e)
        {
            RuntimeGroupData row = e.Row as RuntimeGroupData;
            if (this.targetGroupField == null)
            {
                // The field is cached from the first row, which assumes every row shares one group
                // layout.
                this.targetGroupField = row.Group.GetField("Summary");
            }
            DataValue summary = row.Values[this.targetGroupField];
            string summaryText = summary.ToString();
            if (!this.sortValues.ContainsKey(summaryText))
            {
                // The first row seen for a summary fixes its key. Summaries then sort by first
                // appearance, e.g. A at row 0 and B at row 3 give 0 and 3, not alphabetical order.
                this.sortValues[summaryText] = row.Container.IndexOf(row);
            }
            e.Value = this.sortValues[summaryText];
        }

        private DataField targetGroupField = null;
        private Dictionary<string, int> sortValues = null;
    }
}
