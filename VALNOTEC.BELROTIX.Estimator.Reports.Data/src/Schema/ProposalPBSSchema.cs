/*
 * Schema named ProposalPBS that uses the resource estimate structure on its own, without the
 * proposal group that ProposalDataSourceStructure places above it.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ProposalPBSSchema : DataSourceSchema
    {
        public ProposalPBSSchema()
            : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ProposalResourceEstimateDataSourceStructure>("ProposalPBS"))
        {
        }
    }
}
