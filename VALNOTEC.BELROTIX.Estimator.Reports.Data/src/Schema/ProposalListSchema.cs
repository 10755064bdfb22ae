/*
 * Schema whose structure DTO is built by DataUtils.GetStructureDTO from
 * ProposalListDataSourceStructure under the name ProposalList.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalListSchema : DataSourceSchema
    {
        public ProposalListSchema()
            : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ProposalListDataSourceStructure>("ProposalList"))
        { }
    }
}
