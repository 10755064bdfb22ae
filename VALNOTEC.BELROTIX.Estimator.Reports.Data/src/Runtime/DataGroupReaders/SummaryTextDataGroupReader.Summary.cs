using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public partial class SummaryTextDataGroupReader
    {
        /// <summary>
        /// Reads the selected proposal, the SOW/BOE printing settings and the proposal's text
        /// level and breakdown sort order.
        /// </summary>
        protected override void InitializeCore(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            base.InitializeCore(dataReaderContext, context);
            var proposalParameter = context.GetParameter<ProposalSelectionParameter>();
            // The cast throws if no proposal is selected.
            proposalId = (Guid)proposalParameter.PropoalId;
            printSOW = context.GetParameter<BoolRuntimeReportParameter>("PrintSOW")?.Value ?? false;
            printBOE = context.GetParameter<BoolRuntimeReportParameter>("PrintBOE")?.Value ?? false;

            var proposal = dataReaderContext.GetTopGroupCurrentData<Proposal>();
            isTextLevelPBS = proposal != null && proposal.TextLink == DataConsts.Proposal.TextLinkPBS;
            comparer = GetComparer(proposal != null && proposal.PBSSortOrder == DataConsts.Proposal.PBSSortOrderNumeric);
        }

        /// <summary>
        /// Name and description come from the breakdown item. With text at PBS level the SOW and
        /// BOE are the item's text rolled up with its children's; otherwise the item's own. Text
        /// not printed reads as Empty.
        /// </summary>
        private DataValue ProcessSummary(DataField field, SummaryText source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            switch (field.Name)
            {
                case "HasData":
                    return HasData(source);
                case "SummaryName":
                    return source.Name;
                case "SummaryDescription":
                    return source.Description;
                case "SummarySOW":
                    return printSOW ? GetText(source, t => t.SOW, source.SOW) : DataValue.Empty;
                case "SummaryBOE":
                    return printBOE ? GetText(source, t => t.BOE, source.BOE) : DataValue.Empty;
            }
            return DataValue.Undetermined;
        }

        private DataValue GetText(SummaryText source, Func<PBSTextBuilder, string> rolledUpText, string ownText)
        {
            if (isTextLevelPBS && pbsRollupTextCache != null && pbsRollupTextCache.TryGetValue(source, out var builder))
            {
                return rolledUpText(builder) ?? DataValue.Empty;
            }
            return ownText ?? DataValue.Empty;
        }
    }
}
