/*
 * Links resource estimates to resources through a key made of a task id and a resource source id.
 * The estimate side builds the key from its own TaskId and SourceId. The resource side takes the
 * task currently held in the reader context under the name Task, so a resource only collects
 * estimates of the task in progress. ReadValue also reads the current Resource from the context to
 * pick how Amount is shown.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class TaskAliasKey : IEquatable<TaskAliasKey>
    {
        public TaskAliasKey(EntityId taskId, EntityId aliasId)
        {
            // Both ids are required and a null one throws here, so Equals and GetHashCode read
            // them without null checks.
            TaskId = taskId ?? throw new NullReferenceException("taskId");
            AliasId = aliasId ?? throw new NullReferenceException("aliasId");
        }
        public EntityId TaskId { get; }
        public EntityId AliasId { get; }
        public bool Equals(TaskAliasKey other)
        {
            // Two keys are equal when both ids are equal under EntityId's == operator; GetHashCode
            // combines the same two ids.
            return other != null && (TaskId == other.TaskId) && (AliasId == other.AliasId);
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as TaskAliasKey);
        }

        public override int GetHashCode()
        {
            return HashHelper.Combine(TaskId.GetHashCode(), AliasId.GetHashCode());
        }
    }
    public class ResourceEstimateDataGroupReader
        : EstimatorChildKeyCollectionDataGroupReader<ResourceEstimate, Resource, TaskAliasKey>
    {
        public ResourceEstimateDataGroupReader(DataGroup group) : base(group)
        {
        }

        protected override GroupKey CreateKeyCore(ResourceEstimate source, EstimatorDataRuntimeContext context)
        {
            // Estimates are keyed by their own id, so each estimate gets its own key.
            return new NameGroupKey(source.Id.ToString());
        }

        /// <summary>
        /// A resource belongs to the task being read, so its estimates are those of that task and
        /// the resource's source.
        /// </summary>
        protected override TaskAliasKey GetParentKey(Resource data, IDataReaderContext readerContext)
        {
            // task.Id is read without a null check, so a current Task must be present when
            // resources are matched; a null SourceId throws in the TaskAliasKey constructor.
            var task = readerContext.GetCurrentData<Task>("Task");
            return new TaskAliasKey(task.Id, data.SourceId);
        }

        /// <summary>
        /// The amount is shown under the resource's rate type (hours, units or cost); a field
        /// name not listed here reads as Undetermined.
        /// </summary>
        protected override DataValue ReadValue(DataField field, ResourceEstimate source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            // The rate type comes from the resource currently in the context, not from the
            // estimate; with none current, Hours, Units and Cost read Empty while the other fields
            // still show.
            var resource = dataReaderContext.GetCurrentData<Resource>("Resource");
            switch (field.Name)
            {
                case "Date":
                    return source.Date;
                case "Hours":
                    return resource != null && resource.IsRateTypeHours() ? source.Amount : DataValue.Empty;
                case "Units":
                    return resource != null && resource.IsRateTypeUnits() ? source.Amount : DataValue.Empty;
                case "Cost":
                    return resource != null && resource.IsRateTypeCost() ? source.Amount : DataValue.Empty;
                case "Input":
                    return source.Amount;
                // Unlike the EstimateData reader, accounting hours and equivalent heads are shown
                // whatever the rate type.
                case "AccountingHours":
                    return source.AccountingHours;
                case "EquivalentHeads":
                    return source.EquivalentHeads;
                case "DirectCost":
                    return source.DirectCost;
                case "TotalPrice":
                    return source.TotalPrice;
            }

            return DataValue.Undetermined;
        }

        protected override TaskAliasKey GetParentKey(ResourceEstimate data)
        {
            // Same key shape as the resource side, so an estimate joins a resource when both its
            // task id and source id match.
            return new TaskAliasKey(data.TaskId, data.SourceId);
        }
    }
}
