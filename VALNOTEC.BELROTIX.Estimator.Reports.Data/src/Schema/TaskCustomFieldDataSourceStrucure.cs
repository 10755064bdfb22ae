/*
 * Defines the task custom field list as one flat TaskCustomFieldList group, made the top group,
 * with a string name, an integer position and a string proposal id per field.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class TaskCustomFieldDataSourceStrucure : EstimatorDataSourceStructure
    {
        public TaskCustomFieldDataSourceStrucure(string name)
            :base(name)
        { }

        /// <summary>
        /// The context is not read, so the three fields are the same on every load, and no
        /// collection is added below the group.
        /// </summary>
        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var listGroupDescriptor = new DataGroupDescriptor("TaskCustomFieldList", "Task Field");
            listGroupDescriptor.AddField(new DataFieldDescriptor("TaskCustomFieldName", "Task Field Name", DataValueType.String));
            listGroupDescriptor.AddField(new DataFieldDescriptor("TaskCustomFieldPosition", "Task Field Position", DataValueType.Integer));
            listGroupDescriptor.AddField(new DataFieldDescriptor("TaskCustomFieldProposalId", "Task Field Proposal Id", DataValueType.String));
            
            AddGroup(listGroupDescriptor);
            SetTopGroup(listGroupDescriptor);
        }
    }
}
