/*
 * Builds one flat EstimateData group. It merges the summary, PBS, task, resource and resource
 * estimate field definitions with a HasData flag and with the task and resource custom fields the
 * context supplies.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalResourceEstimateDataSourceStructure : EstimatorDataSourceStructure
    {
        public ProposalResourceEstimateDataSourceStructure(string name)
            : base(name)
        { }

        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var group = new VALNOTEC.BELROTIX.Reports.Descriptors.Groups.DataGroupDescriptor("EstimateData", "EstimateData");
            // HasData is what ProposalDataReader looks for in the last child group to tell a
            // proposal with data from an empty one.
            group.AddField(new VALNOTEC.BELROTIX.Reports.Descriptors.Fields.DataFieldDescriptor("HasData", "Has Data", VALNOTEC.BELROTIX.Reports.Descriptors.Fields.DataValueType.Boolean));

            group.AddFieldsFrom(GroupDefinitions.Summary);
            group.AddFieldsFrom(GroupDefinitions.PBS);
            group.AddFieldsFrom(GroupDefinitions.Task);
            // Custom fields come from the context, so the group's field set can vary between
            // loads.
            GroupDefinitions.AddTaskCustomFields(group, DataUtils.GetTaskCustomFields(context));
            group.AddFieldsFrom(GroupDefinitions.Resource);
            GroupDefinitions.AddResourceCustomFields(group, DataUtils.GetResourceFields(context));
            group.AddFieldsFrom(GroupDefinitions.ResourceEstimate);

            AddGroup(group);
            SetTopGroup(group);
        }
    }
}
