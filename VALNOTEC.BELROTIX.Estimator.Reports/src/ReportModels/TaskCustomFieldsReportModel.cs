using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    [ReportModelName("TaskCustomFields")]
    public class TaskCustomFieldsReportModel : EstimatorReportModel
    {
        public TaskCustomFieldsReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataSourceStructure GetDataStructureCore()
            => new TaskCustomFieldDataSourceStrucure(this.Name);

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new TaskCustomFieldDataReader(structure, groupStore);
    }
}
