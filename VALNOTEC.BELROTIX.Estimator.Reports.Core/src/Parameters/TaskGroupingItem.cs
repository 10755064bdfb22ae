/*
 * Holds one grouping position and classifies it against the task and PBS constants, treating any
 * non-negative position as a custom field.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	public class TaskGroupingItem
	{
		public TaskGroupingItem(int position)
		{
			Position = position;
		}

		public int Position { get; }

		public bool IsTask => Position == DataConsts.TaskCustomField.TaskPosition;
		public bool IsPBS => Position == DataConsts.TaskCustomField.PBSPosition;
		public bool IsCustomField => Position > -1;
	}
}
