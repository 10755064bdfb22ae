namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	public class TaskGroupingItem
	{
		public TaskGroupingItem(int position)
		{
			Position = position;
		}

		public int Position { get; }

		/// <summary>
		/// Position -1 marks the task itself, -2 the PBS, and 0 or more a custom field index.
		/// </summary>
		public bool IsTask => Position == -1;
		public bool IsPBS => Position == -2;
		public bool IsCustomField => Position > -1;
	}
}
