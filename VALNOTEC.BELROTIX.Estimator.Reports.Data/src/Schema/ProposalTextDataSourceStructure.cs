/*
 * Builds the proposal text structure. The shared Proposal group is the top group and holds a
 * SummaryText collection with a HasData flag and four string fields for name, description, SOW and
 * BOE.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalTextDataSourceStructure : EstimatorDataSourceStructure
    {
        public ProposalTextDataSourceStructure(string name)
            : base(name)
        { }

        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var summaryGroup = GroupDefinitions.Proposal;
            AddGroup(summaryGroup);

            // This name must match the one ProposalTextDataReader passes to GetChildren when it
            // checks for an empty source.
            var textGroup = new DataGroupDescriptor("SummaryText", "Summary Text");
            // ProposalTextDataReader counts a source as empty when no SummaryText record holds
            // true here.
            textGroup.AddField(new DataFieldDescriptor("HasData", "Has Data", DataValueType.Boolean));
            textGroup.AddField(new DataFieldDescriptor("SummaryName", "Summary Name", DataValueType.String));
            textGroup.AddField(new DataFieldDescriptor("SummaryDescription", "Summary Description", DataValueType.String));
            textGroup.AddField(new DataFieldDescriptor("SummarySOW", "Summary SOW", DataValueType.String));
            textGroup.AddField(new DataFieldDescriptor("SummaryBOE", "Summary BOE", DataValueType.String));
            AddGroup(textGroup);
            AddCollection(summaryGroup, textGroup);

            SetTopGroup(summaryGroup);
        }
    }
}
