/*
 * Supplies the "TravelEstimateData" group. Each row combines a travel, a travel expense and an
 * estimate. ReadValue asks a chain of readers in a fixed order: the base estimate reader, then the
 * travel, the expense, the expense's resource, and finally the estimate-specific fields. The first
 * answer that is not Undetermined wins. Rows are keyed under the current summary element, then by
 * travel name and expense name. The nested EstimateDataGroupKey sorts them in that order.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    [DataGroupReaderName("TravelEstimateData")]
    public class TravelEstimateDataDataGroupReader : EstimateDataDataGroupReader<ProposalTravelEstimateData, TravelEstimate>
    {
        public TravelEstimateDataDataGroupReader(DataGroup group)
            : base(group)
        {
        }

        /// <summary>
        /// A row has data only when its travel, its travel expense and its estimate are all
        /// present.
        /// </summary>
        protected override bool HasDataCore(ProposalTravelEstimateData source)
        {
            return source.Travel != null && source.TravelExpense != null && source.Estimate != null;
        }

        protected override DataValue ReadValue(
            DataField field,
            ProposalTravelEstimateData source,
            IDataReaderContext dataReaderContext,
            EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            // The chain order matters: a field name answered by an earlier reader hides the same
            // name in any later one.
            var result = base.ReadValue(field, source, dataReaderContext, context);

            if (!result.IsUndetermined())
            {
                return result;
            }

            result = TravelValue(field, source.Travel);

            if (!result.IsUndetermined())
            {
                return result;
            }

            result = TravelExpenseValue(field, source.TravelExpense);

            if (!result.IsUndetermined())
            {
                return result;
            }

            // The resource is the one taken from the travel expense, not the one on the travel.
            result = ResourceValue(field, source.TravelExpense.Resource);

            if (!result.IsUndetermined())
            {
                return result;
            }

            result = TravelEstimateValue(field, source, dataReaderContext);

            return result;
        }

        private DataValue TravelValue(DataField field, Travel source)
        {
            return TravelValueReader.Instance.ReadValue(field, source);
        }

        private DataValue TravelExpenseValue(DataField field, TravelExpense source)
        {
            return TravelExpenseValueReader.Instance.ReadValue(field, source);
        }

        /// <summary>
        /// This is the last step of the chain. Names it does not know end as Undetermined.
        /// </summary>
        private DataValue TravelEstimateValue(DataField field, ProposalTravelEstimateData source, IDataReaderContext dataReaderContext)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "TravelEstimateId":
                    return source.Estimate.Id.ToString();

                case "TravelEstimateTrips":
                    return source.Estimate.Trips;

                case "ResourceEstimateRateTypeCostCount":
                    // This value does not depend on the row. It is always the CostRate rate type,
                    // returned as a byte.
                    return (byte)ResourceRateTypes.CostRate;

                case "Cost":
                    return source.Estimate.Amount;

                // nameof makes these case labels the plain strings "DirectCost" and "TotalPrice".
                case nameof(Estimate.DirectCost):
                    return source.Estimate.DirectCost;

                case nameof(Estimate.TotalPrice):
                    return source.Estimate.TotalPrice;

                case "DisclosureCost":
                    // With no disclosure level, the result is the raw estimate amount. Otherwise
                    // the disclosure cost uses the expense's resource, or the travel's resource
                    // when the expense has none.
                    return disclosureLevel == DisclosureFormatLevel.None
                        ? source.Estimate.Amount
                        : GetDisclosureCost(source.TravelExpense.Resource ?? source.Travel.Resource, source.Estimate);
            }

            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(ProposalTravelEstimateData source, EstimatorDataRuntimeContext context)
        {
            // The key combines the current summary element's key with the travel name and the
            // expense name. Missing parts give null names, which the key stores as empty strings.
            return new EstimateDataGroupKey(summaryPocessor.CurrentElement.GroupKey, source?.Travel?.Name, source?.TravelExpense?.Name);
        }

        /// <summary>
        /// Roll-up of text is turned off for travel estimates.
        /// </summary>
        protected override bool CanRollUpText => false;

        protected override void SetProposalEffectiveDate(ProposalTravelEstimateData source, DataGroupValues groupValue)
        {
            // The effective date is set only when the estimate has both a start date and an end
            // date. If either one is missing, nothing is set.
            if (source.Estimate.StartDate.HasValue)
            {
                if (source.Estimate.EndDate.HasValue)
                {
                    SetProposalEffectiveDate(source.Estimate.StartDate.Value, source.Estimate.EndDate.Value);
                }
            }
        }

        /// <summary>
        /// Sorts by summary key, then by travel name, then by expense name. The names are never
        /// null because the constructor replaces null with an empty string. string.CompareTo
        /// compares using the current culture.
        /// </summary>
        public class EstimateDataGroupKey : GroupKey
        {
            public EstimateDataGroupKey(SummaryNameGroupKey summaryKey, string travelName, string expenseName)
            {
                this.SummaryKey = summaryKey;
                this.TravelName = travelName ?? string.Empty;
                this.ExpenseName = expenseName ?? string.Empty;
            }

            public SummaryNameGroupKey SummaryKey { get; }
            public string TravelName { get; }
            public string ExpenseName { get; }

            protected override int CompareToCore(GroupKey other)
            {
                if (!(other is EstimateDataGroupKey o))
                {
                    // Any other kind of key sorts after this one.
                    return -1;
                }

                var result = this.SummaryKey.CompareTo(o.SummaryKey);

                if (result == 0)
                {
                    result = this.TravelName.CompareTo(o.TravelName);

                    if (result == 0)
                    {
                        result = this.ExpenseName.CompareTo(o.ExpenseName);
                    }
                }

                return result;
            }

            /// <summary>
            /// Prints the summary name, the travel name and the expense name joined by colons, for
            /// example "Summary:Trip:Airfare".
            /// </summary>
            protected override string ToStringCore() => 
                $"{this.SummaryKey.Name}:{this.TravelName}:{this.ExpenseName}";
        }
    }
}
