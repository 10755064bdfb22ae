/*
 * Supplies the "SummaryText" report group, whose rows are summary texts that are children of a
 * proposal and are linked to it through the proposal's Id. Filtering keeps only the rows that have
 * printable SOW or BOE text. When the text level is set to PBS, PrepareCore rolls up the text of
 * the proposal's breakdown structure once per reader and caches the result. ProcessSummary then
 * reads the field values.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    [DataGroupReaderName("SummaryText")]
    public partial class SummaryTextDataGroupReader : EstimatorChildKeyCollectionDataGroupReader<SummaryText, Proposal, Guid>
    {
        /// <summary>
        /// printSOW and printBOE decide whether the SOW and BOE text count toward HasData. When
        /// both are false, the filter drops every row.
        /// </summary>
        private bool printSOW;
        private bool printBOE;

        /// <summary>
        /// Stays null until the PBS roll-up runs. Once it is set, IsDataProcessed is true and
        /// PrepareCore does not roll up again.
        /// </summary>
        private Dictionary<ProposalBreakdownStructure, PBSTextBuilder> pbsRollupTextCache;

        /// <summary>
        /// Holds the group's items for proposalId. It is filled on the first GetData call and
        /// reused after that.
        /// </summary>
        private IEnumerable<SummaryText> dataCache;
        private Guid proposalId;
        private PBSTextRollUpHelper textRollup = new PBSTextRollUpHelper();
        /// <summary>
        /// The ordering passed to RollUp. GetComparer picks either a numeric-aware comparer or a
        /// case-insensitive ordinal comparer.
        /// </summary>
        private IComparer<string> comparer;
        private bool isTextLevelPBS;

        public SummaryTextDataGroupReader(DataGroup group)
            : base(group)
        {
        }

        private bool IsDataProcessed => pbsRollupTextCache != null;

        protected override void PrepareCore(SummaryText source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // The base preparation always runs, even when the roll-up below is skipped.
            base.PrepareCore(source, dataReaderContext, context);

            if (IsDataProcessed || !isTextLevelPBS)
            {
                return;
            }

            // The items are keyed by Id. ToDictionary throws if two items share an Id.
            var pbsdata = GetData(dataReaderContext)
                .Select(m => m as ProposalBreakdownStructure)
                .ToDictionary(p => p.Id);

            pbsRollupTextCache = textRollup.RollUp(
                pbsdata,
                comparer);
        }

        private IEnumerable<SummaryText> GetData(IDataReaderContext dataReaderContext)
        {
            if (dataCache == null)
            {
                // The whole group's data is cast and then indexed by proposalId, so only this
                // proposal's items are cached.
                var groupData = CastData(dataReaderContext.GetData(Group));
                dataCache = groupData[proposalId];
            }

            return dataCache;
        }

        private IComparer<string> GetComparer(bool isNumeric) =>
            isNumeric ? NumericTextComparer.Instance : StringComparer.OrdinalIgnoreCase;

        protected override object FilterDataCore(
            object data,
            object parent,
            IDataContext context,
            IDataReaderContext readerContext)
        {
            // Applies the base filter first. It then keeps only the rows for which HasData is
            // true.
            return (base.FilterDataCore(data, parent, context, readerContext) as IEnumerable<SummaryText>)
                .Where(e => HasData(e));
        }

        private bool HasData(SummaryText source)
        {
            // A row survives if either text is both enabled and present. For example, if printSOW
            // is true, printBOE is false, and the row has an empty SOW but a non-empty BOE, the
            // row is dropped.
            return HasSOWData(source) || HasBOEData(source);
        }

        private bool HasSOWData(SummaryText source)
        {
            return printSOW && StringUtils.HasValue(source.SOW);
        }

        private bool HasBOEData(SummaryText source)
        {
            return printBOE && StringUtils.HasValue(source.BOE);
        }

        protected override DataValue ReadValue(
           DataField field,
           SummaryText source,
           IDataReaderContext dataReaderContext,
           EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            // All non-null rows go to ProcessSummary. This method itself returns no Undetermined.
            return ProcessSummary(field, source, dataReaderContext, context);
        }

        protected override GroupKey CreateKeyCore(SummaryText source, EstimatorDataRuntimeContext context)
        {
            // Rows are grouped by Name only.
            return new NameGroupKey(source.Name);
        }

        protected override Guid GetParentKey(SummaryText data)
        {
            // The child side of the parent link: a summary text belongs to the proposal whose Id
            // equals its ProposalId.
            return data.ProposalId;
        }

        protected override Guid GetParentKey(Proposal data, IDataReaderContext readerContext)
        {
            return data.Id;
        }
    }
}
