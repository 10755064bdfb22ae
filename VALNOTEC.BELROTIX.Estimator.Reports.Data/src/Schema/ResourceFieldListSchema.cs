/*
 * Schema whose structure DTO is built by DataUtils.GetStructureDTO from
 * ResourceFieldListDataSourceStructure under the name ResourceFieldList.
 */
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ResourceFieldListSchema : DataSourceSchema
    {
        public ResourceFieldListSchema() : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<ResourceFieldListDataSourceStructure>("ResourceFieldList"))
        {
        }
    }
}
