/*
 * Describes a date property. Its period comes from the workspace's system settings for a time
 * unit, Month by default. The period and context checks are sealed, so subclasses can vary only
 * the unit. The component overload of the unit defaults to the unit for the component's context.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOSystemDatePropertyDescriptor<TObject>
		: BODatePropertyDescriptor<TObject> where TObject : IBOComponent
	{
		internal BOSystemDatePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		/// <summary>
		/// Before a period is read, these make sure the given context or component is valid.
		/// </summary>
		protected sealed override void EnsureCanGetPeriod(IComponentContext context) { EnsureValidContext  (context); }
		protected sealed override void EnsureCanGetPeriod(TObject           component) { EnsureValidComponent(component); }
		
		protected sealed override TimePeriod CoreGetPeriod(IComponentContext context) => context.Workspace.SystemSettings.GetSystemPeriod(CoreGetUnit(context));

		protected sealed override TimePeriod CoreGetPeriod(TObject component) => component.GetWorkspace().SystemSettings.GetSystemPeriod(CoreGetUnit(component));

		protected virtual TimeUnit CoreGetUnit(IComponentContext context) => TimeUnit.Month;
		protected virtual TimeUnit CoreGetUnit(TObject           component) => CoreGetUnit(component.GetContext());
	}
}
