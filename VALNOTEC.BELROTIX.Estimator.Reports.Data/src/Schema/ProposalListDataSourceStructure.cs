/*
 * Defines the proposal list as one flat ProposalList group holding a string id and a string full
 * name per proposal. That group is added and made the top group.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalListDataSourceStructure : EstimatorDataSourceStructure
    {
        public ProposalListDataSourceStructure(string name)
            :base(name)
        { }

        /// <summary>
        /// The context is not read; the fields are fixed, and no collection is added below the
        /// group.
        /// </summary>
        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var listGroupDescriptor = new DataGroupDescriptor("ProposalList", "Proposal List");
            listGroupDescriptor.AddField(new DataFieldDescriptor("ProposalId", "Id", DataValueType.String));
            listGroupDescriptor.AddField(new DataFieldDescriptor("ProposalFullName", "Full Name", DataValueType.String));
            AddGroup(listGroupDescriptor);
            SetTopGroup(listGroupDescriptor);
        }
    }
}
