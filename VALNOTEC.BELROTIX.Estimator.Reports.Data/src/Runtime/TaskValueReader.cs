using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class TaskValueReader
	{
		private TaskValueReader()
		{
		}

		/// <summary>
		/// Returns null for a null list or when no value has this definition Id; the first match
		/// wins if there are duplicates.
		/// </summary>
		protected TaskCustomFieldValue GetTaskCustomFieldValue(IEnumerable<TaskCustomFieldValue> source, Guid definitionId)
		{
			if(source == null)
			{
				return null;
			}
			return source.FirstOrDefault(f => f.DefinitionId == definitionId);
		}

		/// <summary>
		/// A null task reads as Empty. Task custom fields are found by their binding's definition
		/// id; the "__Description" field of a custom field reads the value's description. A field
		/// name not known here reads as Undetermined so callers can try other readers.
		/// </summary>
		public DataValue ReadValue(DataField field, Task source)
		{
			if (source == null)
			{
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
					return source.BOE ?? DataValue.Empty;
				case "TaskSOW":
					return source.SOW ?? DataValue.Empty;
			}
			var binding = field.Binding;
			if (binding != null && binding.Type == ReportItemDefinitions.Fields.TaskCustomField && binding.Id.HasValue)
			{
				var value = GetTaskCustomFieldValue(source.CustomFieldValues, binding.Id.Value);
				if (value == null)
				{
					return DataValue.Empty;
				}
				return field.Name.EndsWith(DataConsts.DescriptionSuffix) ? value.Description : value.Value;
			}
			return DataValue.Undetermined;
		}

		public static TaskValueReader Instance = new TaskValueReader();
	}
}
