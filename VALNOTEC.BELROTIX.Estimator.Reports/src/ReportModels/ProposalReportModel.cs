using VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Full proposal report, which also takes the filter, dates, decimals and currency options used
    /// by the field processors.
    /// </summary>
    [ReportModelName("Proposal")]
    public class ProposalReportModel : ProposalReportModelBase
    {
        public ProposalReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        /// <summary>
        /// The processors read HoursDecimalPlaces, EquivalentHeadsDecimalPlaces, CostDecimalPlaces
        /// and PrintCurrencySymbol by name; drop one and its formatting falls back to zero decimals
        /// or no symbol.
        /// </summary>
        protected override IEnumerable<ReportParameterDefinition> GetParametersCore()
            => new List<ReportParameterDefinition>
            {
                  ParameterDefinitions.ProposalSelection
                , ParameterDefinitions.TaskGrouping
                , ParameterDefinitions.SummarizationLevel
                , ParameterDefinitions.PrintSubtotals
                , ParameterDefinitions.PrintSOW
                , ParameterDefinitions.PrintBOE

                , ParameterDefinitions.ResourceGrouping

                , ParameterDefinitions.DisclosureFormat

                , new ReportParameterDefinition("PrintWorkAuthorization", "Print Work Authorization", ReportParamaterValueType.Boolean){DefaultValue=true }
                , ParameterDefinitions.PrintResourceDescription
                , ParameterDefinitions.PrintEquivalentHeads
                , ParameterDefinitions.DataFilter
                , ParameterDefinitions.StartDate
                , ParameterDefinitions.EndDate
                , ParameterDefinitions.ShowEmpty
                , ParameterDefinitions.UserTitleDefinition1
                , ParameterDefinitions.UserTitleDefinition2

                , ParameterDefinitions.PrintCurrencySymbol
                , ParameterDefinitions.CostDecimalPlaces
                , ParameterDefinitions.HoursDecimalPlaces
                , ParameterDefinitions.EquivalentHeadsDecimalPlaces

                , ParameterDefinitions.PageNumbering
            };

        protected override DataSourceStructure GetDataStructureCore()
            => new ProposalDataSourceStructure(this.Name);
    }
}
