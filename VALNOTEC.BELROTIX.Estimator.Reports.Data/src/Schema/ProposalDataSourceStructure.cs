/*
 * Proposal structure: the shared Proposal group definition is the top group. A
 * ProposalResourceEstimateDataSourceStructure with the same name is the nested detail, and
 * ProposalDataSourceStructureBase.LoadCore combines the two.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalDataSourceStructure : ProposalDataSourceStructureBase
    {
        public ProposalDataSourceStructure(string name)
            : base(name)
        { }

        protected override DataGroupDescriptor GetTopGroup()
        {
            return ReportItemDefinitions.GroupDefinitions.Proposal;
        }

        protected override DataSourceStructure GetDetailStructure()
        {
            return new ProposalResourceEstimateDataSourceStructure(base.Name);
        }
    }
}
