/*
 * Reads resource rows for reports. ReadValue maps each field name to one resource property, gives
 * SourceType as text and returns Undetermined for other names. Resources are matched to tasks
 * through PBSId on both sides, so a task collects the resources that share its breakdown structure
 * id. Rows are keyed by resource name.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class ResourceDataGroupReader
        : EstimatorChildKeyCollectionDataGroupReader<Resource, Task, SharedKernel.ValueObjects.EntityId>
    {
        public ResourceDataGroupReader(DataGroup group) : base(group)
        {

        }
        protected override DataValue ReadValue(DataField field, Resource source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // A null resource gives Empty for every field.
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "ResourceName":
                    return source.Name;
                case "ResourceDescription":
                    return source.Description;
                case "ResourcesConflicted":
                    return source.IsConflicted;
                case "ResourceRateType":
                    return source.RateType;
                case "ResourceType":
                    return source.Type;
                case "ResourceClass":
                    return source.Class;
                case "ResourceBurdenPool":
                    return source.BurdenPool;
                case "ResourceBurdenPoolDescription":
                    return source.BurdenPoolDescription;
                case "ResourceRateBand":
                    return source.RateBand;
                case "ResourceRateBandDescription":
                    return source.RateBandDescription;
                case "ResourceSourceType":
                    // SourceType is returned as its text form, not as its underlying value.
                    return source.SourceType.ToString();

            }
            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(Resource source, EstimatorDataRuntimeContext context)
        {
            return new NameGroupKey(source.Name.ToString());
        }

        protected override SharedKernel.ValueObjects.EntityId GetParentKey(Resource data)
        {
            return data.PBSId;
        }

        /// <summary>
        /// Both parent-key overloads return PBSId, so the child and parent keys meet on the
        /// breakdown structure id rather than on a task id.
        /// </summary>
        protected override SharedKernel.ValueObjects.EntityId GetParentKey(Task data, IDataReaderContext readerContext)
        {
            return data.PBSId;
        }
    }
}
