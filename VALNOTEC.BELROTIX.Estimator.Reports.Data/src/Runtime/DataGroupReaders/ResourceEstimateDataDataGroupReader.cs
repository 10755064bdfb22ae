/*
 * Reads combined resource-and-estimate rows for the EstimateData group. Each field goes through
 * three steps: the base estimate-data reader, then ResourceValue on the row's resource, then the
 * estimate fields below. A step hands on only when the previous one returns Undetermined. Amount
 * is shown under Hours, Units or Cost by the resource's rate type, and the count fields give 1 or
 * 0, so their sum over rows is the number of estimates of that rate type. Rows are keyed by the
 * current summary element's key, the resource name and the estimate position.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    [DataGroupReaderNameAttribute("EstimateData")]
    public class ResourceEstimateDataDataGroupReader
        : EstimateDataDataGroupReader<ProposalResourceEstimateData, ResourceEstimate>
    {
        public ResourceEstimateDataDataGroupReader(DataGroup group) : base(group)
        {
        }

        /// <summary>
        /// A row has data only when both its resource and its estimate are present.
        /// </summary>
        protected override bool HasDataCore(ProposalResourceEstimateData source)
        {
            return source.Resource != null && source.Estimate != null;
        }

        protected override DataValue ReadValue(DataField field, ProposalResourceEstimateData source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            var returnValue = base.ReadValue(field, source, dataReaderContext, context);
            // Any base answer other than Undetermined ends the lookup, including Empty and
            // Undefined.
            if (!returnValue.IsUndetermined())
            {
                return returnValue;
            }

            // Resource fields are tried before estimate fields, so a name both could answer goes
            // to the resource.
            returnValue = ResourceValue(field, source.Resource);
            if (!returnValue.IsUndetermined())
            {
                return returnValue;
            }

            returnValue = ResouceEstimate(field, source.Resource, source.Estimate, dataReaderContext);
            return returnValue;
        }

        /// <summary>
        /// A null estimate is read through null-conditional access and gives null values, while the
        /// rate-type checks give Empty for a null resource or another rate type. For example, for
        /// an hours resource Hours gives Amount while Units and Cost give Empty.
        /// </summary>
        DataValue ResouceEstimate(DataField field, Resource resourceData, ResourceEstimate source, IDataReaderContext dataReaderContext)
        {
            switch (field.Name)
            {
                case "Date":
                    return source?.Date;
                case "Hours":
                    if (resourceData == null || !resourceData.IsRateTypeHours())
                    {
                        return DataValue.Empty;
                    }
                    return source?.Amount;
                case "Units":
                    if (resourceData == null || !resourceData.IsRateTypeUnits())
                    {
                        return DataValue.Empty;
                    }
                    return source?.Amount;
                case "Cost":
                    if (resourceData == null || !resourceData.IsRateTypeCost())
                    {
                        return DataValue.Empty;
                    }
                    return source?.Amount;
                case "ResourceEstimateRateTypeHoursCount":
                    // 1 only when resource and estimate both exist and the rate type is hours,
                    // otherwise 0.
                    return resourceData == null || source == null || !resourceData.IsRateTypeHours() ? 0 : 1;
                case "ResourceEstimateRateTypeUnitsCount":
                    return resourceData == null || source == null || !resourceData.IsRateTypeUnits() ? 0 : 1;
                case "ResourceEstimateRateTypeCostCount":
                    return resourceData == null || source == null || !resourceData.IsRateTypeCost() ? 0 : 1;

                // Accounting hours and equivalent heads appear only for hours resources; other
                // rate types read Empty.
                case "AccountingHours":
                    if (resourceData == null || !resourceData.IsRateTypeHours())
                    {
                        return DataValue.Empty;
                    }
                    return source?.AccountingHours;
                case "EquivalentHeads":
                    if (resourceData == null || !resourceData.IsRateTypeHours())
                    {
                        return DataValue.Empty;
                    }
                    return source?.EquivalentHeads;
                case "DirectCost":
                    return source?.DirectCost;
                case "TotalPrice":
                    return source?.TotalPrice;
                // Input gives Amount whatever the rate type, unlike Hours, Units and Cost.
                case "Input":
                    return source?.Amount;

                case "DisclosureCost":
                    return GetDisclosureCost(resourceData, source);

                default:
                    break;
            }
            return DataValue.Undetermined;
        }
        protected override GroupKey CreateKeyCore(ProposalResourceEstimateData source, EstimatorDataRuntimeContext context)
        {
            // The key takes the summary element being processed when the row is read, so the same
            // resource and position under two summary elements differ in their summary part. A
            // missing resource or estimate is keyed with an empty name or position 0.
            return
                new EstimateDataGroupKey(
                    summaryPocessor.CurrentElement.GroupKey,
                    source.Resource?.Name ?? string.Empty,
                    source.Estimate?.Position ?? 0
                );
        }

        /// <summary>
        /// Keys order by summary key, then resource name, then position; for example, two keys with
        /// the same summary and name Crane, at positions 2 and 5, compare by position and the first
        /// comes first.
        /// </summary>
        public class EstimateDataGroupKey : GroupKey
        {
            public EstimateDataGroupKey(SummaryNameGroupKey summaryKey, string resourceName, int position)
            {
                SummaryKey = summaryKey;
                ResourceName = resourceName;
                Position = position;
            }

            public SummaryNameGroupKey SummaryKey { get; }
            public string ResourceName { get; }
            public int Position { get; }

            protected override int CompareToCore(GroupKey other)
            {
                // Against a key of any other type this returns -1.
                if (!(other is EstimateDataGroupKey typedKey))
                {
                    return -1;
                }

                int compareResult = SummaryKey.CompareTo(typedKey.SummaryKey);

                if (compareResult == 0)
                {
                    compareResult = ResourceName.CompareTo(typedKey.ResourceName);

                    if (compareResult == 0)
                    {
                        compareResult = Position.CompareTo(typedKey.Position);
                    }
                }

                return compareResult;
            }

            protected override string ToStringCore()
            {
                // Gives the summary name, the resource name and the position joined by colons,
                // such as S:Crane:2.
                return string.Format("{0}:{1}:{2}", SummaryKey.Name, ResourceName, Position);
            }
        }
    }
}
