namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;
	using System.Collections.Generic;

	public class Task {
		public Guid Id { get; set; }
		public Guid PBSId { get; set; }
		public String Name { get; set; }
		public String Description { get; set; }
		public String SOW { get; set; }
		public String BOE { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public Int32 Duration { get; set; }
		public IEnumerable<TaskCustomFieldValue> CustomFieldValues { get; set; }

		public override string ToString() {
			return this.Name;
		}
	}

	public class TaskCustomFieldValue {
		public Guid DefinitionId { get; set; }
		public String Value { get; set; }
		public DateTime? DateTimeValue { get; set; }
		public String Description { get; set; }
	}
}
