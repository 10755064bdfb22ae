/*
 * Schema whose structure DTO is built by DataUtils.GetStructureDTO from
 * DisclosureCostDataSourceStrucure under the name DisclosureCostList.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class DisclosureCostListSchema : DataSourceSchema
    {
        public DisclosureCostListSchema() : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<DisclosureCostDataSourceStrucure>("DisclosureCostList"))
        {
        }
    }
}
