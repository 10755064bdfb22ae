using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class ResourceValueReader
	{
		private ResourceValueReader()
		{
		}

		/// <summary>
		/// Returns null for a null list or when no value has this definition Id; the first match
		/// wins if there are duplicates.
		/// </summary>
		protected ResourceFieldValue GetResourceFieldValue(IEnumerable<ResourceFieldValue> source, Guid id)
		{
			if(source == null)
			{
				return null;
			}
			return source.FirstOrDefault(f => f.DefinitionId == id);
		}

		/// <summary>
		/// A null resource reads as Empty for the resource's own fields and as Undetermined for
		/// any other, so the estimate readers after it still read theirs. The resource name goes
		/// through the name formatter when one is given (the ResourceDisplay macro). Local and
		/// external resource fields are found by their binding's definition id; the "__Description"
		/// field reads the value's description. A field name not known here reads as Undetermined
		/// so callers can try other readers.
		/// </summary>
		public DataValue ReadValue(DataField field, Resource source, IMacroProvider resourceNameFormatter = null)
		{
			if (source == null)
			{
				return ReadValue(field, new Resource()).IsUndetermined() ? DataValue.Undetermined : DataValue.Empty;
			}
			switch (field.Name)
			{
				case "ResourceName":
					return resourceNameFormatter?.Format(source) ?? source.Name;
				case "ResourceDescription":
					return source.Description;
				case "ResourcesConflicted":
					return source.IsConflicted;
				case "ResourceRateType":
					return source.RateType;
				case "ResourceType":
					return source.Type;
				case "ResourceClass":
					return source.Class;
				case "ResourceBurdenPool":
					return source.BurdenPool;
				case "ResourceBurdenPoolDescription":
					return source.BurdenPoolDescription;
				case "ResourceRateBand":
					return source.RateBand;
				case "ResourceRateBandDescription":
					return source.RateBandDescription;
				case "ResourceSourceType":
					return source.SourceType.ToString();
				case "AccountingCalendar":
					return source.AccountingCalendar;
				case "AccountingCalendarDescription":
					return source.AccountingCalendarDescription;
			}
			var binding = field.Binding;
			if (binding != null && binding.Id.HasValue)
			{
				IEnumerable<ResourceFieldValue> values = null;
				if (binding.Type == ReportItemDefinitions.Fields.LocalResourceField)
				{
					values = source.LocalCustomResourceFields;
				}
				else if (binding.Type == ReportItemDefinitions.Fields.ExternalResourceField)
				{
					values = source.ExternalResourceFields;
				}
				else
				{
					return DataValue.Undetermined;
				}
				var value = GetResourceFieldValue(values, binding.Id.Value);
				if (value == null)
				{
					return DataValue.Empty;
				}
				return field.Name.EndsWith(DataConsts.DescriptionSuffix) ? value.Description : value.Name;
			}
			return DataValue.Undetermined;
		}

		public static ResourceValueReader Instance = new ResourceValueReader();
	}
}
