using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    [ReportModelName("ResourceFieldList")]
    public class ResourceFieldListReportModel : EstimatorReportModel
    {
        public ResourceFieldListReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataSourceStructure GetDataStructureCore()
            => new ResourceFieldListDataSourceStructure(this.Name);

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new ResourceFieldListDataReader(structure, groupStore);
    }
}
