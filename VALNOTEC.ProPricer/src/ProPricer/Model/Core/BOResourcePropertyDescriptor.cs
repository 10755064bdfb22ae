/*
 * Describes a Resource reference and also exposes it as IBOPropertyDescriptor of IBaseResource.
 * Callers working with the broader interface can then read and write the same property. Each
 * explicit member forwards to the Resource-typed implementation and converts the types. Outgoing
 * values are widened to IBaseResource. Incoming values are narrowed to Resource, by a cast or by
 * To, and filter values use ?. so null stays null.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOResourcePropertyDescriptor<TObject> : BOReferencePropertyDescriptor<TObject, Resource>, IBOPropertyDescriptor<IBaseResource>
		where TObject : IBOComponent
	{
		internal BOResourcePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		/// <summary>
		/// Casts this to the Resource-typed interface, so each forwarding call runs the Resource
		/// implementation and not the explicit IBaseResource member that is calling it.
		/// </summary>
		private IBOPropertyDescriptor<Resource> AsResource() => this;

		IBaseResource IBOPropertyDescriptor<IBaseResource>.GetValue(IBOComponent component) => AsResource().GetValue(component);
		/// <summary>
		/// The explicit cast throws InvalidCastException for an IBaseResource that is not a
		/// Resource. A null value passes through as null.
		/// </summary>
		void IBOPropertyDescriptor<IBaseResource>.SetValue(IBOComponent component, IBaseResource value) => AsResource().SetValue(component, (Resource)value);
		FilterValue<IBaseResource>? IBOPropertyDescriptor<IBaseResource>.GetFilterValue(IBOComponent component) => AsResource().GetFilterValue(component)?.To<IBaseResource>();
		void IBOPropertyDescriptor<IBaseResource>.SetFilterValue(IBOComponent component, FilterValue<IBaseResource>? value) => AsResource().SetFilterValue(component, value?.To<Resource>());
		BOPropertyValue<IBaseResource> IBOPropertyDescriptor<IBaseResource>.GetPropertyValue(IBOComponent component) => AsResource().GetPropertyValue(component).To<IBaseResource>();
		BOPropertyValue<IBaseResource> IBOPropertyDescriptor<IBaseResource>.GetActualPropertyValue(IBOComponent component) => AsResource().GetActualPropertyValue(component).To<IBaseResource>();
		void IBOPropertyDescriptor<IBaseResource>.SetPropertyValue(IBOComponent component, BOPropertyValue<IBaseResource> value) => AsResource().SetPropertyValue(component, value.To<Resource>());
		/// <summary>
		/// The object-typed members need no conversion and pass values through unchanged.
		/// </summary>
		object IBOPropertyDescriptor<IBaseResource>.GetGenericValue(IBOComponent component) => AsResource().GetGenericValue(component);
		object IBOPropertyDescriptor<IBaseResource>.GetActualGenericValue(IBOComponent component) => AsResource().GetActualGenericValue(component);
		void IBOPropertyDescriptor<IBaseResource>.SetGenericValue(IBOComponent component, object value) => AsResource().SetGenericValue(component, value);
	}
}
