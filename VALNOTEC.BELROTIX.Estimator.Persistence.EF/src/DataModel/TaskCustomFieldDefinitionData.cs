/*
 * Defines a custom field that a proposal offers on its tasks: a name, a byte-coded data type,
 * ordering and placement values, and whether a value is required. Its list entries and the
 * per-task values that use it hang off the two collections.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TaskCustomFieldDefinitionData
	{
		public System.Guid Id { get; set; }
		public System.Guid ProposalDataId { get; set; }
		public string Name { get; set; }
		public byte DataType { get; set; }
		/// <summary>
		/// SortOrder and Position are bytes, so each stays within 0 to 255.
		/// </summary>
		public byte SortOrder { get; set; }
		public byte Position { get; set; }
		public bool Required { get; set; }
		public ICollection<TaskCustomFieldDefinitionListValueData> ListValues { get; set; }
		public ICollection<TaskCustomFieldValueData> FieldValues { get; set; }
        public ProposalData ProposalData { get; set; }
	}
}
