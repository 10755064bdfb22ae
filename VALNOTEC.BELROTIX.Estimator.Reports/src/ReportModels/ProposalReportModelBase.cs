using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Shared base for proposal reports: they all use ProposalDataReader and preload the custom
    /// field definitions.
    /// </summary>
    public abstract class ProposalReportModelBase : EstimatorReportModel
    {
        public ProposalReportModelBase(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new ProposalDataReader(structure, groupStore);

        /// <summary>
        /// Each proposal report loads both the task custom field and resource field definitions
        /// into the context, whatever the context holds.
        /// </summary>
        protected override IEnumerable<string> GetContextDataLoadersCore(IDataContext context)
        {
            yield return "TaskCustomFieldDefinition";
            yield return "ResourceFieldDefinition";
        }
    }
}
