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
    /// Travel report built on the proposal reader and its preloaded definitions.
    /// </summary>
    [ReportModelName("ProposalTravel")]
    public class ProposalTravelReportModel : ProposalReportModelBase
    {
        public ProposalTravelReportModel(string name, IServiceProvider provider)
            : base(name, provider)
        {

        }

        /// <summary>
        /// Only cost decimals are offered, so hours labels here format with zero decimals.
        /// </summary>
        protected override IEnumerable<ReportParameterDefinition> GetParametersCore()
            => new List<ReportParameterDefinition>
            {
                 ParameterDefinitions.ProposalSelection
                , ParameterDefinitions.TaskGrouping
                , ParameterDefinitions.SummarizationLevel
                , ParameterDefinitions.PrintSubtotals


                , ParameterDefinitions.IncludeTravelSettings
                , ParameterDefinitions.PrintRentalCarSummary
                , ParameterDefinitions.ResourceDisplay
                , ParameterDefinitions.DisclosureFormat

                , ParameterDefinitions.DataFilter
                , ParameterDefinitions.StartDate
                , ParameterDefinitions.EndDate
                , ParameterDefinitions.UserTitleDefinition1
                , ParameterDefinitions.UserTitleDefinition2

                , ParameterDefinitions.PrintCurrencySymbol
                , ParameterDefinitions.CostDecimalPlaces
                , ParameterDefinitions.PageNumbering
            };

        protected override DataSourceStructure GetDataStructureCore()
            => new ProposalTravelDataSourceStructure(this.Name);

        /// <summary>
        /// Suppression by significant fields is turned off for this report.
        /// </summary>
        protected override bool AllowSignificantSuppressionCore
            => false;
    }
}
