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

		public static TaskValueReader Instance = new TaskValueReader();
	}
}
