/*
 * Schema for the proposal text structure, built under the name Proposal, which is the same name
 * ProposalSchema uses.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalTextSchema : DataSourceSchema
    {
        public ProposalTextSchema()
            :base (VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ProposalTextDataSourceStructure>("Proposal"))
        { }
    }
}
