/*
 * Report parameter holding an ordered list of task grouping positions. It is set from a single
 * int, a numeric string or an object array, and the first item drives the single-item properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("TaskGrouping")]
	public class TaskGroupingParameter : RuntimeReportParameter
	{
		List<TaskGroupingItem> items = new List<TaskGroupingItem>();

		/// <summary>
		/// Throws InvalidCastException unless the parameter is built with the TaskGrouping
		/// definition.
		/// </summary>
		public TaskGroupingParameter(ReportParameterDefinition definition) : base(definition)
		{
			if (!ReportItemDefinitions.ParameterDefinitions.TaskGrouping.Equals(definition))
			{
				throw new InvalidCastException();
			}
		}

		public IEnumerable<TaskGroupingItem> Items => items;
		/// <summary>
		/// First and Last throw InvalidOperationException on an empty list, and so does every
		/// property below that reads FirstItem.
		/// </summary>
		public TaskGroupingItem FirstItem => items.First();
		public TaskGroupingItem LastItem => items.Last();

		public int Position => FirstItem.Position;
		public bool IsTask => FirstItem.IsTask;
		public bool IsPBS => FirstItem.IsPBS;
		public bool IsCustomField => FirstItem.IsCustomField;

		public bool HasTask() => items.Any(i => i.IsTask);
		public bool HasPBS() => items.Any(i => i.IsPBS);

		protected override void SetValueCore(object value)
		{
			// Parses every element before the list is cleared, so a FormatException on any element
			// leaves the previous items in place. For example, {"2", "5"} gives positions 2 then
			// 5.
			if (value is object[] array)
			{
				var positions = new List<int>();
				foreach (var v in array)
				{
					int position = int.Parse(v.ToString());
					positions.Add(position);
				}
				items.Clear();
				foreach (var position in positions)
				{
					AddItem(position);
				}
			}
			else
			{
				int? position = null;

				if (value is int intValue)
				{
					position = intValue;
				}
				else if (value is string text)
				{
					position = int.Parse(text.ToString());
				}

				if (position != null)
				{
					// A single int or string replaces the whole list with one item.
					AddItem(position.Value, true);
				}
			}
		}

		void AddItem(int position, bool ensureSingle = false)
		{
			var item = new TaskGroupingItem(position);

			if (ensureSingle)
			{
				items.Clear();
			}

			items.Add(item);
		}

		protected override bool CanAssignValue(object value)
		{
			if (value == null)
				return false;

			if (value is int || value is string || value is object[])
				return true;

			return false;
		}

		protected override void SetDefaultValueCore()
		{
			// Applies only an int default; a default of any other type leaves the list as it was.
			if (Definition.DefaultValue is int position)
			{
				items.Clear();
				items.Add(new TaskGroupingItem(position));
			}
		}

		public override bool IsEmptyValueCore()
		{
			return items.Count == 0;
		}
	}
}
