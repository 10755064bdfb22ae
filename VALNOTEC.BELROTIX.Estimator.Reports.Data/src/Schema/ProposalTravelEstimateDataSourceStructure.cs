/*
 * Builds a single flat report group for travel estimates that joins summary, PBS, task, travel,
 * expense and estimate fields. LoadCore adds fields in a fixed order, registers the group and
 * makes it the top group.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    /// <summary>
    /// The travel counterpart of the resource estimate layout. Travel fields take the place of
    /// resource fields.
    /// </summary>
    public class ProposalTravelEstimateDataSourceStructure : EstimatorDataSourceStructure
    {
        public ProposalTravelEstimateDataSourceStructure(string name)
            : base(name)
        { }

        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var group = new DataGroupDescriptor("TravelEstimateData", "TravelEstimateData");
            // ProposalDataReader reads "HasData" to decide whether a report is empty.
            group.AddField(new DataFieldDescriptor("HasData", "Has Data", DataValueType.Boolean));

            // Fields are appended in the order of these calls, so the group's field order follows
            // it.
            group.AddFieldsFrom(GroupDefinitions.Summary);
            group.AddFieldsFrom(GroupDefinitions.PBS);
            group.AddFieldsFrom(GroupDefinitions.Task);
            // Custom task fields come from the context, so they can differ between loads.
            GroupDefinitions.AddTaskCustomFields(group, DataUtils.GetTaskCustomFields(context));
            group.AddFieldsFrom(GroupDefinitions.Travel);
            group.AddFieldsFrom(GroupDefinitions.TravelExpense);
            // Resource custom fields from the context sit between the travel expense and travel
            // estimate fields.
            GroupDefinitions.AddResourceCustomFields(group, DataUtils.GetResourceFields(context));
            group.AddFieldsFrom(GroupDefinitions.TravelEstimate);

            // The group is registered before it becomes the top group, and no collections are
            // attached.
            AddGroup(group);
            SetTopGroup(group);
        }
    }
}
