/*
 * Builds a two-level structure from two pieces that a subclass supplies. The first is a detail
 * structure, which LoadCore creates and loads with the same context first. The second is a top
 * group, under which the loaded detail is added as a collection, and which then becomes this
 * structure's top group. ProposalDataSourceStructure and ProposalTravelDataSourceStructure differ
 * only in the pair they return.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public abstract class ProposalDataSourceStructureBase : EstimatorDataSourceStructure
    {
        public ProposalDataSourceStructureBase(string name)
            : base(name)
        { }

        protected abstract DataGroupDescriptor GetTopGroup();
        protected abstract DataSourceStructure GetDetailStructure();

        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {   
            var estimateDataStructure = GetDetailStructure();
            estimateDataStructure.Load(context);

            var proposalGroup = GetTopGroup();

            AddCollection(proposalGroup, estimateDataStructure);
            SetTopGroup(proposalGroup);
        }
    }
}
