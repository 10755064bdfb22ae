using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Registered under this model name; it has no parameter list of its own here and pairs the
    /// disclosure cost structure with its list reader.
    /// </summary>
    [ReportModelName("DisclosureCostList")]
    public class DisclosureCostListReportModel : EstimatorReportModel
    {
        public DisclosureCostListReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataSourceStructure GetDataStructureCore()
            => new DisclosureCostDataSourceStrucure(this.Name);

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new DisclosureCostListDataReader(structure, groupStore);
    }
}
