/*
 * Shared descriptor contract that identifies a property by BOPropertyId and by its component and
 * value Types. It answers each attribute question in two ways: per component context as a
 * BOPropertyAttribute, or per component as a plain value. The per-context overloads take
 * IComponentContext, which IComponentContextProvider supplies.
 */
using System;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOPropertyDescriptorBase
    {
        Type ComponentType { get; }
        Type ValueType { get; }
        Boolean IsFilterValueType { get; }

        BOPropertyId Id { get; }

        /// <summary>
        /// All three descriptor getters return the untyped IBOPropertyDescriptor, so typed access
        /// needs a cast.
        /// </summary>
        IBOPropertyDescriptor GetBaseDescriptor();
        IBOPropertyDescriptor GetActualDescriptor(IComponentContext context);
        IBOPropertyDescriptor GetActualDescriptor(IBOComponent component);

        BOPropertyAttribute<String> GetDescription(IComponentContext context);
        String GetDescription(IBOComponent component);

        BOPropertyAttribute<Boolean> IsReadOnly(IComponentContext context);
        Boolean IsReadOnly(IBOComponent component);

        BOPropertyAttribute<Boolean> IsCalculable(IComponentContext context);
        Boolean IsCalculable(IBOComponent component);

        BOPropertyAttribute<Boolean> IsRequired(IComponentContext context);
        Boolean IsRequired(IBOComponent component);

        BOPropertyAttribute<Boolean> IsUndefined(IComponentContext context);
        Boolean IsUndefined(IBOComponent component);

        /// <summary>
        /// These two flags take no component, unlike HasValue and ClearValue below.
        /// </summary>
        Boolean SupportsValue { get; }
        Boolean SupportsActualValue { get; }

        Boolean HasValue(IBOComponent component);
        void ClearValue(IBOComponent component);

        /// <summary>
        /// Returns a BOProperty tied to one component, whereas the other members take the component
        /// on each call.
        /// </summary>
        BOProperty BindTo(IBOComponent component);

        /// <summary>
        /// Returns void, so any refusal cannot come back as a value.
        /// </summary>
        void DemandEditPermissions(IBOComponent component);
    }
}
