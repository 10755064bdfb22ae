/*
 * Base reader for per-proposal estimate rows that are linked to their proposal by id.
 * Initialization reads the selected proposal, the disclosure level and the resource display
 * setting, then builds the summary processor and locates the single top proposal row. Filtering
 * drops rows without data and passes both the full and kept sets to the summary processor. Each
 * row that is read then widens the proposal's effective start and end dates. Field values are
 * tried in order from the summary element, breakdown item, task and estimate readers.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
	public abstract class EstimateDataDataGroupReader<TModel, TEstimate>: EstimatorChildKeyCollectionDataGroupReader<TModel, Proposal, Guid> where TModel: ProposalEstimateData<TEstimate> where TEstimate: Estimate
	{
		/// <summary>
		/// The single top-group row whose effective start and end dates are widened as rows are
		/// read. It is null when no single top row exists, and every date update then does nothing.
		/// </summary>
		protected RuntimeGroupData proposalData;
		private Guid proposalId;
		private DataField dateField;
		private DataField effectiveStartDateField;
		private DataField effectiveEndDateField;
		/// <summary>
		/// Selects which estimate figure GetDisclosureCost returns.
		/// </summary>
		protected DisclosureFormatLevel disclosureLevel;
		protected SummaryElementProcessor summaryPocessor;
		private IMacroProvider resourceNameFormatter;

		public EstimateDataDataGroupReader(DataGroup group) : base(group)
		{

		}

		protected override void InitializeCore(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
		{
			base.InitializeCore(dataReaderContext, context);
			var proposalParameter = context.GetParameter<ProposalSelectionParameter>();
			proposalId = (Guid)proposalParameter.PropoalId;
			var disclosureFormatParameter = context.GetParameter<DisclosureFormatParameter>();
			this.disclosureLevel = disclosureFormatParameter.Level;
			// The processor is created and initialized here, before PrepareCore, FilterDataCore or
			// HasData use it. Calling those first would dereference a null processor.
			this.summaryPocessor = new SummaryElementProcessor(this.CanRollUpText);
			summaryPocessor.Initialize(dataReaderContext, context);

			// When the group has no Date field, dateField stays null and the per-row date update
			// is skipped.
			this.dateField = base.Group.GetField("Date");
			this.proposalData = context.GetTopGroupFirstRunTimeData();
			if (this.proposalData != null)
			{
				this.effectiveStartDateField = proposalData.Group.GetField("ProposalEffectiveStartDate");
				this.effectiveEndDateField = proposalData.Group.GetField("ProposalEffectiveEndDate");
			}

			// If the ResourceDisplay parameter is absent, a null expression is passed to the
			// formatter factory.
			var resourceDisplay = context.GetParameter<TextRuntimeReportParameter>("ResourceDisplay");
			resourceNameFormatter = GetResourceNameFormatter(resourceDisplay?.Value);
		}

		protected override void PrepareCore(TModel source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
		{
			summaryPocessor.PrepareSummary(source, dataReaderContext, context);
		}

		protected override object FilterDataCore(object data, object parent, IDataContext context, IDataReaderContext readerContext)
		{
			IEnumerable<TModel> source = base.FilterDataCore(data, parent, context, readerContext) as IEnumerable<TModel>;
			// Where is lazy, so HasData runs for each row only when filteredData is enumerated,
			// not at this point.
			var filteredData = source.Where(e => HasData(e));
			// The summary processor receives both the unfiltered and the filtered sequences.
			this.summaryPocessor.SetData(source, filteredData);
			return filteredData;
		}

		protected override void ReadCore(TModel source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
		{
			// Base values are read first, so the Date field already holds this row's value when
			// the proposal dates are updated.
			base.ReadCore(source, groupValue, dataReaderContext, context);
			SetProposalEffectiveDate(source, groupValue);
		}

		/// <summary>
		/// The row's Date is used as both the start and the end candidate. Starting with no dates,
		/// rows dated 3 March then 10 May give a range of 3 March to 10 May, and a later 1 April
		/// row changes neither end.
		/// </summary>
		protected virtual void SetProposalEffectiveDate(TModel source, DataGroupValues groupValue)
		{
			if (this.dateField == null)
			{
				return;
			}
			var proposalDate = groupValue[this.dateField];
			SetProposalEffectiveDate(proposalDate, proposalDate);
		}

		protected void SetProposalEffectiveDate(DataValue startDate, DataValue endDate)
		{
			if(this.proposalData == null)
			{
				return;
			}
			// A value of any other type, such as Empty, leaves that side of the range unchanged.
			if (startDate.Type == DataValueType.DateTime)
			{
				SetProposalEffectiveDate(this.effectiveStartDateField, startDate.ToDate(), (v, pv) => v < pv);
			}
			if (endDate.Type == DataValueType.DateTime)
			{
				SetProposalEffectiveDate(this.effectiveEndDateField, endDate.ToDate(), (v, pv) => v > pv);
			}
		}

		protected void SetProposalEffectiveDate(DateTime startDate, DateTime endDate)
		{
			if (this.proposalData == null)
			{
				return;
			}
			SetProposalEffectiveDate(this.effectiveStartDateField, startDate, (v, pv) => v < pv);
			SetProposalEffectiveDate(this.effectiveEndDateField, endDate, (v, pv) => v > pv);
		}

		/// <summary>
		/// The comparer decides whether value replaces an existing date: earlier wins for the
		/// start, later wins for the end. A non-date existing value is overwritten outright, and a
		/// null target does nothing. Callers check proposalData first, because it is used here
		/// without a null check.
		/// </summary>
		protected void SetProposalEffectiveDate(DataField target, DateTime value, Func<DateTime, DateTime, bool> comparer)
		{
			if(target != null)
			{
				var proposalValue = proposalData.Values[target];
				if (proposalValue.Type == DataValueType.DateTime)
				{
					if (comparer(value, proposalValue.ToDate()))
					{
						proposalData.Values[target] = value;
					}
				}
				else
				{
					proposalData.Values[target] = value;
				}
			}
		}

		/// <summary>
		/// When grouping by task, a row without a task is dropped. Otherwise a row is kept if the
		/// summary processor reports data for it, or if it has a task and HasDataCore agrees.
		/// </summary>
		protected virtual bool HasData(TModel source)
		{
			if (this.summaryPocessor.TaskGroupingParameter.IsTask)
			{
				if (source.Task == null)
				{
					return false;
				}
			}
			return this.summaryPocessor.HasData(source) || this.HasEstimateData(source);
		}

		private bool HasEstimateData(TModel source)
		{
			if (source.Task != null)
			{
				return HasDataCore(source);
			}
			return false;
		}

		protected virtual bool HasDataCore(TModel source)
		{
			return true;
		}

		/// <summary>
		/// A reader that gets a null object returns Empty whatever the field. So a null summary
		/// element, breakdown item or task ends the search with Empty before any later reader is
		/// tried. A field name known to an earlier reader also hides the same name in later ones.
		/// </summary>
		protected override DataValue ReadValue(DataField field, TModel source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
		{
			if (source == null)
			{
				return DataValue.Empty;
			}
			DataValue value = this.SummaryValue(field, source);
			if (!value.IsUndetermined())
			{
				return value;
			}
			value = this.PBSValue(field, source.PBS);
			if (!value.IsUndetermined())
			{
				return value;
			}
			value = this.TaskValue(field, source.Task);
			if (!value.IsUndetermined())
			{
				return value;
			}
			value = this.EstimateValue(field, source);
			if (!value.IsUndetermined())
			{
				return value;
			}
			return DataValue.Undetermined;
		}

		protected DataValue EstimateValue(DataField field, TModel source)
		{
			if (source == null)
			{
				return DataValue.Empty;
			}
			switch(field.Name)
			{
				case "HasData":
					// The HasData field reruns the same test that filtering used to keep this row.
					return HasData(source);
			}
			return DataValue.Undetermined;
		}

		protected DataValue SummaryValue(DataField field, TModel source)
		{
			return SummaryValueReader.Instance.ReadValue(field, summaryPocessor.CurrentElement);
		}

		protected DataValue PBSValue(DataField field, ProposalBreakdownStructure source)
		{
			return PBSValueReader.Instance.ReadValue(field, source);
		}

		protected DataValue TaskValue(DataField field, Task source)
		{
			return TaskValueReader.Instance.ReadValue(field, source);
		}

		protected DataValue ResourceValue(DataField field, Resource source)
		{
			return ResourceValueReader.Instance.ReadValue(field, source, resourceNameFormatter);
		}

		protected virtual IMacroProvider GetResourceNameFormatter(string expression)
		{
			return new ResourceMacroProvider(expression, this.Group);
		}

        /// <summary>
        /// Simple shows Amount only for cost-rate resources, Summary shows DirectCost and Detail
        /// shows TotalPrice. A null estimate or any other level reads as Empty.
        /// </summary>
        protected DataValue GetDisclosureCost(Resource resourceData, Estimate estimate)
        {
            if (estimate == null)
            {
                return DataValue.Empty;
            }
            switch (this.disclosureLevel)
            {
                case DisclosureFormatLevel.Simple:
                {
                    if (resourceData == null || !resourceData.IsRateTypeCost())
                    {
                        return DataValue.Empty;
                    }
                    return estimate.Amount;
                }
                case DisclosureFormatLevel.Summary:
                {
                    return estimate.DirectCost;
                }
                case DisclosureFormatLevel.Detail:
                {
                    return estimate.TotalPrice;
                }
            }

            return DataValue.Empty;
        }

		/// <summary>
		/// Rows link to a proposal through their breakdown item's ProposalId, which is matched
		/// against Proposal.Id below.
		/// </summary>
		protected override Guid GetParentKey(TModel data)
		{
			return data.PBS.ProposalId;
		}

		protected override Guid GetParentKey(Proposal data, IDataReaderContext readerContext)
		{
			return data.Id;
		}

		/// <summary>
		/// Passed to the summary processor at initialization; overriding it to return false changes
		/// how that processor rolls up text.
		/// </summary>
		protected virtual bool CanRollUpText => true;

		private IEnumerable<ProposalEstimateData> GetData(IDataReaderContext dataReaderContext)
		{
			return CastData(dataReaderContext.GetData(this.Group))[proposalId];
		}
	}
}
