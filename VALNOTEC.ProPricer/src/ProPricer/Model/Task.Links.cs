using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Task
	{
		/// <summary>
		/// Whether this task follows the other through a chain of task links.
		/// </summary>
		internal bool IsSuccessorOf(Task other)
		{
			var visited = new HashSet<Task>();
			var pending = new Stack<Task>();
			pending.Push(this);
			while (pending.Count > 0)
			{
				foreach (var link in pending.Pop().Predecessors.GetTaskLinks())
				{
					var predecessor = link.Predecessor;
					if (predecessor == other)
						return true;
					if (visited.Add(predecessor))
						pending.Push(predecessor);
				}
			}
			return false;
		}
	}
}
