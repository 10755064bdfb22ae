/*
 * Schema whose structure DTO is built by DataUtils.GetStructureDTO from
 * ProposalDataSourceStructure under the name Proposal.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalSchema : DataSourceSchema
    {
        public ProposalSchema()
            : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ProposalDataSourceStructure>("Proposal"))
        { }
    }
}
