/*
 * Describes multi-line plain text. Line breaks are normalized before the base plain-text
 * adjustment runs, so that step and every later one see the normalized text.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOMemoTextPropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOMemoTextPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override void AdjustSourceValue(TObject component, ref BOPropertyValue<string> value)
		{
			if (value.HasValue)
				value.ConvertTo(value.Value.NormalizeNewLines());

			base.AdjustSourceValue(component, ref value);
		}
	}
}
