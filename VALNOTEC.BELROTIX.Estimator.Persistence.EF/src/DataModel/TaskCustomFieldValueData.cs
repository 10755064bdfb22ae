/*
 * Links one task to one custom field definition and carries the value: an optional list entry id
 * or an optional date, either of which may be null.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TaskCustomFieldValueData
	{
		public System.Guid TaskId { get; set; }
		public System.Guid TaskCustomFieldDefinitionId { get; set; }
        public System.Guid? TaskCustomFieldDefinitionListValueId { get; set; }
		public DateTime? Date { get; set; }
		public TaskData Task { get; set; }
		public TaskCustomFieldDefinitionData TaskCustomFieldDefinition { get; set; }
		public TaskCustomFieldDefinitionListValueData TaskCustomFieldDefinitionListValue { get; set; }
	}
}
