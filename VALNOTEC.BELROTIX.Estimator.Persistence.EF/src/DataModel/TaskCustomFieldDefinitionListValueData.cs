/*
 * One named entry, with a description, in a task custom field definition's list; the task values
 * that pick this entry are reached through FieldValues.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TaskCustomFieldDefinitionListValueData
	{
		public System.Guid Id { get; set; }
		public System.Guid TaskCustomFieldDefinitionDataId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public TaskCustomFieldDefinitionData TaskCustomFieldDefinitionData { get; set; }
		public ICollection<TaskCustomFieldValueData> FieldValues { get; set; }
	}
}
