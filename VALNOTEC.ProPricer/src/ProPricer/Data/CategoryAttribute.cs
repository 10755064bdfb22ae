/*
 * Attribute that tags a member with a single system report category key, read back through Value.
 */
using System;

namespace VALNOTEC.ProPricer.Data
{
	internal sealed class CategoryAttribute : Attribute
	{
		public CategoryAttribute(SystemReportCategory.Keys value) {
			Value = value;
		}

		public SystemReportCategory.Keys Value { get; private set; }
	}
}
