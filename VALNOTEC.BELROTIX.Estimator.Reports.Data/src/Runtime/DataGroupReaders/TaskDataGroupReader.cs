/*
 * Supplies task rows as children of a proposal breakdown structure element. A task is matched to
 * the PBS element whose Id equals the task's PBSId. ReadValue maps task properties to report
 * fields, and rows are grouped by task name.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class TaskDataGroupReader : EstimatorChildKeyCollectionDataGroupReader<Task, ProposalBreakdownStructure, SharedKernel.ValueObjects.EntityId>
    {
        public TaskDataGroupReader(DataGroup group)
            : base(group)
        {
        }

        protected override DataValue ReadValue(
            DataField field,
            Task source,
            IDataReaderContext dataReaderContext,
            EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                // A null row gives Empty. A field name not listed gives Undetermined.
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "TaskName":
                    return source.Name;

                case "TaskDescription":
                    return source.Description;

                case "TaskStartDate":
                    return source.StartDate;

                case "TaskEndDate":
                    return source.EndDate;

                case "TaskBOE":
                    // A null BOE becomes Empty, while SOW is returned as it is, even when it is
                    // null.
                    return source.BOE ??DataValue.Empty;

                case "TaskSOW":
                    return source.SOW;
            }

            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(Model.Task source, EstimatorDataRuntimeContext context)
        {
            // Rows are grouped only by the task's Name. Tasks with the same name under one PBS
            // element share a key.
            return new NameGroupKey(source.Name.ToString());
        }

        protected override SharedKernel.ValueObjects.EntityId GetParentKey(Model.Task data)
        {
            // The child side of the parent link is the task's PBSId. It is compared with the
            // parent's Id below.
            return data.PBSId;
        }

        protected override SharedKernel.ValueObjects.EntityId GetParentKey(Model.ProposalBreakdownStructure data, IDataReaderContext readerContext)
        {
            return data.Id;
        }
    }
}
