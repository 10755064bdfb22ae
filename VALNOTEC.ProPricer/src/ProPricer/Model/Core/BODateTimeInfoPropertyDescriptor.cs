/*
 * Describes a date-time property whose value can never be edited: read-only is fixed to true in
 * every context, and being sealed, no subclass can undo it.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BODateTimeInfoPropertyDescriptor<TObject> : BODateTimePropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BODateTimeInfoPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => true;
	}
}
