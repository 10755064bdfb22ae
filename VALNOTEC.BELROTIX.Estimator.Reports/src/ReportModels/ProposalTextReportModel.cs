using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Text-only proposal report; it takes no filter, dates or number formatting options.
    /// </summary>
    [ReportModelName("ProposalText")]
    public class ProposalTextReportModel : EstimatorReportModel
    {
        public ProposalTextReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        protected override DataReader GetDataReaderCore(DataSourceStructure structure, IDataGroupReaderStore groupStore)
            => new ProposalTextDataReader(structure, groupStore);

        protected override DataSourceStructure GetDataStructureCore()
            => new ProposalTextDataSourceStructure(this.Name);

        /// <summary>
        /// With no PrintCurrencySymbol or decimal parameters, any number labels default to no
        /// symbol and zero decimals.
        /// </summary>
        protected override IEnumerable<ReportParameterDefinition> GetParametersCore()
            => new List<ReportParameterDefinition>
            {
                 ParameterDefinitions.ProposalSelection
                , ParameterDefinitions.PrintSOW
                , ParameterDefinitions.PrintBOE

                , ParameterDefinitions.UserTitleDefinition1
                , ParameterDefinitions.UserTitleDefinition2
                , ParameterDefinitions.PageNumbering
            };
    }
}
