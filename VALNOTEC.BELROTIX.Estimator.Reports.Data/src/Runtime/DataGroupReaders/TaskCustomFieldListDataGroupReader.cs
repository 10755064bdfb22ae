/*
 * Supplies rows of task custom fields. It maps the name, position and proposal-id fields of each
 * row, and keys rows by proposal and name through TaskCustomFieldGroupKey, so fields with the same
 * name in different proposals stay in separate groups.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class TaskCustomFieldListDataGroupReader : EstimatorDataGroupReader<TaskCustomField>
    {
        public TaskCustomFieldListDataGroupReader(DataGroup group)
            : base(group)
        {
        }

        protected override DataValue ReadValue(
            DataField field,
            TaskCustomField source,
            IDataReaderContext dataReaderContext,
            EstimatorDataRuntimeContext context)
        {
            // A null row gives Empty. A field name not listed below gives Undetermined.
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "TaskCustomFieldName":
                    return source.Name;

                case "TaskCustomFieldPosition":
                    return source.Position;

                case "TaskCustomFieldProposalId":
                    // The proposal Id is returned as a string. The name and position are returned
                    // as they are.
                    return source.ProposalId.ToString();
            }

            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(TaskCustomField source, EstimatorDataRuntimeContext context)
        {
            return new TaskCustomFieldGroupKey(source.ProposalId, source.Name);
        }
    }
}
