using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Lists proposals with their own reader; it adds no parameters and no context loaders here.
    /// </summary>
    [ReportModelName("ProposalList")]
    public class ProposalListReportModel : EstimatorReportModel
    {
        public ProposalListReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataSourceStructure GetDataStructureCore()
            => new ProposalListDataSourceStructure(this.Name);

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new ProposalListDataReader(structure, groupStore);
    }
}
