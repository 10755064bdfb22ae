/*
 * Stateless singleton mapper that takes a task info provider and returns its Task property, so the
 * shared Instance serves every caller.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	public sealed class TaskMapper : IMapper<ITaskInfoProvider, Task>
	{
		#region Constructors

		private TaskMapper()
		{ }

		#endregion


		#region Specific Properties

		public static readonly TaskMapper Instance = new TaskMapper();

		#endregion


		#region Specific Methods

		public Task Map(ITaskInfoProvider source)
		{
			return source.Task;
		}

		#endregion
	}
}
