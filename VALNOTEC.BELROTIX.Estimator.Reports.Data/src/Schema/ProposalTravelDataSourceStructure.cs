/*
 * Travel variant of the proposal structure: the ProposalTravel group definition is the top group,
 * and a ProposalTravelEstimateDataSourceStructure with the same name is the nested detail.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalTravelDataSourceStructure : ProposalDataSourceStructureBase
    {
        public ProposalTravelDataSourceStructure(string name)
            : base(name)
        { }

        protected override DataGroupDescriptor GetTopGroup()
        {
            return ReportItemDefinitions.GroupDefinitions.ProposalTravel;
        }

        protected override DataSourceStructure GetDetailStructure()
        {
            return new ProposalTravelEstimateDataSourceStructure(base.Name);
        }
    }
}
