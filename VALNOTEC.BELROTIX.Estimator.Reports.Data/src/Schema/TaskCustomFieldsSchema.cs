/*
 * Schema built by DataUtils.GetStructureDTO from TaskCustomFieldDataSourceStrucure under the name
 * TaskCustomFields, which differs from the TaskCustomFieldList group name.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class TaskCustomFieldsSchema : DataSourceSchema
    {
        public TaskCustomFieldsSchema() : base(VALNOTEC.BELROTIX.Reports.Data.DataUtils.GetStructureDTO<TaskCustomFieldDataSourceStrucure>("TaskCustomFields"))
        {
        }
    }
}
