/*
 * Schema whose structure DTO is built by DataUtils.GetStructureDTO from
 * ProposalTravelDataSourceStructure under the name ProposalTravel.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalTravelSchema : DataSourceSchema
    {
        public ProposalTravelSchema()
            : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ProposalTravelDataSourceStructure>("ProposalTravel"))
        {
        }
    }
}
