/*
 * Describes a date-time property and turns every stored value into local time before the base
 * class checks it further.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BODateTimePropertyDescriptor<TObject>
		: BOValueTypePropertyDescriptor<TObject, DateTime> where TObject : IBOComponent
	{
		internal BODateTimePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override void PreProcessValue(TObject component, ref BOPropertyValue<DateTime> value)
		{
			base.PreProcessValue(component, ref value);

			// An absent value is left untouched. DateTime.ToLocalTime treats an Unspecified kind
			// as UTC and returns a Local kind unchanged.
			if (value.HasValue)
				value = value.Value.ToLocalTime();
		}
	}
}
