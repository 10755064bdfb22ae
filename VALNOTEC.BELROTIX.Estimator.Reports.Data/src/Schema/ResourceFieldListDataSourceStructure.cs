/*
 * Defines the resource field list as one flat ResourceFieldList group, made the top group. It
 * describes each resource field by name, integer position, proposal id, key and type.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Schema;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class ResourceFieldListDataSourceStructure : EstimatorDataSourceStructure
    {
        public ResourceFieldListDataSourceStructure(string name) 
            : base(name)
        { }

        /// <summary>
        /// The context is not read; the five fields are fixed.
        /// </summary>
        protected override void LoadCore(EstimatorDataRuntimeContext context)
        {
            var listGroupDescriptor = new DataGroupDescriptor("ResourceFieldList", "Resource Field");
            listGroupDescriptor.AddField(new DataFieldDescriptor("ResourceFieldName", "Resource Field Name", DataValueType.String));
            listGroupDescriptor.AddField(new DataFieldDescriptor("ResourceFieldPosition", "Resource Field Position", DataValueType.Integer));
            listGroupDescriptor.AddField(new DataFieldDescriptor("ResourceFieldProposalId", "Resource Field Proposal Id", DataValueType.String));
            // Key and type are the two fields the task custom field list lacks; that list has only
            // name, position and proposal id.
            listGroupDescriptor.AddField(new DataFieldDescriptor("ResourceFieldKey", "Resource Field Key", DataValueType.String));
            listGroupDescriptor.AddField(new DataFieldDescriptor("ResourceFieldType", "Resource Field Type", DataValueType.String));
            AddGroup(listGroupDescriptor);
            SetTopGroup(listGroupDescriptor);
        }
    }
}
