/*
 * Report parameter holding a list of resource grouping strings. It accepts either a single string
 * or an array and rebuilds the list on every assignment, and an empty list counts as an empty
 * value.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	[ParameterName("ResourceGrouping")]
	public class ResourceGroupingParameter : RuntimeReportParameter
	{
		List<string> items = new List<string>();

		/// <summary>
		/// Throws InvalidCastException unless the parameter is built with the ResourceGrouping
		/// definition.
		/// </summary>
		public ResourceGroupingParameter(ReportParameterDefinition definition) : base(definition)
		{
			if (!ReportItemDefinitions.ParameterDefinitions.ResourceGrouping.Equals(definition))
			{
				throw new InvalidCastException();
			}
		}

		public IReadOnlyCollection<string> Items => items;

		/// <summary>
		/// Clears the list first so that each assignment replaces it. Each array element is stored
		/// as its ToString text, e.g. new[] {1, 2} gives "1" and "2".
		/// </summary>
		protected override void SetValueCore(object value)
		{
			items.Clear();

			if (value is Array array)
			{
				foreach (var v in array)
				{
					AddItem(v.ToString());
				}
			}
			else
			{
				AddItem(value.ToString());
			}
		}

		void AddItem(string value)
		{
			items.Add(value);
		}

		protected override bool CanAssignValue(object value)
		{
			if (value == null)
				return false;

			if (value is string || value is Array)
				return true;

			return false;
		}

		protected override void SetDefaultValueCore()
		{
			SetValueCore(Definition.DefaultValue);
		}

		public override bool IsEmptyValueCore()
		{
			return items.Count == 0;
		}
	}
}
