/*
 * Describes one business-object property, identified by a BOPropertyId, and answers attribute
 * queries about it at two levels. For a component context it returns BOPropertyAttribute values
 * that can be marked fixed; for a concrete component it returns plain values. Public entry points
 * validate their input, and most also open a workspace synchronization scope. They then call
 * Internal* methods, which route through GetBaseDescriptor() to private Base* methods, and those
 * call the overridable Core* hooks. A component query asks the context first and calls the
 * component-specific hook only when that answer is not fixed. Indexed variants are shallow clones
 * that carry a different id.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.Security;
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core
{
    [DebuggerDisplay("{Id}")]
    public abstract partial class BOPropertyDescriptor<TObject> : IBOPropertyDescriptor, IBOPropertyDescriptorBase where TObject : IBOComponent
    {
        /// <summary>
        /// Reassigned only on a fresh clone inside ToIndexed, so an existing descriptor keeps its
        /// id.
        /// </summary>
        private BOPropertyId id;

        public abstract Type ValueType
        {
            get;
        }
        public abstract BOPropertyDescriptor<TObject> GetBaseDescriptor();

        public abstract bool HasValue(TObject component);

        public abstract void ClearValue(TObject component);

        public abstract object GetGenericValue(TObject component);

        public abstract object GetActualGenericValue(TObject component);

        public abstract void SetGenericValue(TObject component, object value);

        protected abstract BOPropertyDescriptor<TObject> CoreGetActualDescriptor(IComponentContext context);

        internal BOPropertyDescriptor(BOPropertyId id)
        {
            this.id = id;
        }

        /// <summary>
        /// Returns this when the id already carries a TIndex index equal to the one requested.
        /// Otherwise it returns a clone whose id is the base id indexed anew. Example: on an id
        /// indexed with 3, asking for 3 returns this, while asking for 5 returns a clone indexed
        /// with 5 and leaves this instance unchanged.
        /// </summary>
        protected BOPropertyDescriptor<TObject> ToIndexed<TIndex>(TIndex index) where TIndex : struct, IEquatable<TIndex>
        {
            if (id.HasIndexOfType<TIndex>())
            {
                if (id.GetIndexOfType<TIndex>().Equals(index))
                {
                    return this;
                }
            }
            BOPropertyDescriptor<TObject> boPropertyDescriptor = Clone();
            boPropertyDescriptor.id = id.Base.Indexed(index);
            return boPropertyDescriptor;
        }

        /// <summary>
        /// Compares ids with the BOPropertyId == operator and clones only when they differ.
        /// </summary>
        protected BOPropertyDescriptor<TObject> ToIndexed(BOPropertyId id)
        {
            if (this.id == id)
            {
                return this;
            }
            BOPropertyDescriptor<TObject> boPropertyDescriptor = Clone();
            boPropertyDescriptor.id = id;
            return boPropertyDescriptor;
        }

        /// <summary>
        /// MemberwiseClone copies shallowly, so reference fields are shared with the source until
        /// InitializeClone adjusts them. ToIndexed sets the new id only after this returns.
        /// </summary>
        internal BOPropertyDescriptor<TObject> Clone()
        {
            BOPropertyDescriptor<TObject> boPropertyDescriptor = (BOPropertyDescriptor<TObject>)MemberwiseClone();
            boPropertyDescriptor.InitializeClone(this);
            return boPropertyDescriptor;
        }

        protected virtual void InitializeClone(BOPropertyDescriptor<TObject> source)
        {
        }

        /// <summary>
        /// A source that is already a TObject is used as it is. Any other source goes to
        /// CoreGetActualComponent, which throws InvalidCastException unless a subclass overrides
        /// it. Every explicit interface member depends on this conversion.
        /// </summary>
        protected TObject GetActualComponent(IBOComponent source)
        {
            if (!(source is TObject))
            {
                return CoreGetActualComponent(source);
            }
            return (TObject)(object)source;
        }

        public Type ComponentType => typeof(TObject);

        public bool IsFilterValueType => GetBaseDescriptor().CoreIsFilterValueType();

        IBOPropertyDescriptor IBOPropertyDescriptorBase.GetBaseDescriptor()
        {
            return GetBaseDescriptor();
        }

        /// <summary>
        /// The context is validated first. The result comes from the base descriptor's hook and can
        /// be null, a case IsValidActualDescriptor treats as undefined.
        /// </summary>
        public BOPropertyDescriptor<TObject> GetActualDescriptor(IComponentContext context)
        {
            EnsureValidContext(context);
            return InternalGetActualDescriptor(context);
        }

        IBOPropertyDescriptor IBOPropertyDescriptorBase.GetActualDescriptor(IComponentContext context)
        {
            return GetActualDescriptor(context);
        }

        /// <summary>
        /// The component version asks the context-level hook first and then the component-level one
        /// (see BaseGetActualDescriptor(TObject)).
        /// </summary>
        public BOPropertyDescriptor<TObject> GetActualDescriptor(TObject component)
        {
            EnsureValidComponent(component);
            return InternalGetActualDescriptor(component);
        }

        IBOPropertyDescriptor IBOPropertyDescriptorBase.GetActualDescriptor(IBOComponent component)
        {
            return GetActualDescriptor(GetActualComponent(component));
        }

        public BOPropertyId Id => id;

        /// <summary>
        /// Goes straight to the base hook, without validation or a synchronization scope.
        /// </summary>
        public BOPropertyAttribute<string> GetDescription(IComponentContext context)
        {
            return InternalGetDescription(context);
        }

        /// <summary>
        /// Requires only the base descriptor to be defined, so a missing actual descriptor does not
        /// prevent reading the description.
        /// </summary>
        public string GetDescription(TObject component)
        {
            EnsureBaseIsDefined(component);
            return InternalGetDescription(component);
        }

        string IBOPropertyDescriptorBase.GetDescription(IBOComponent component)
        {
            return GetDescription(GetActualComponent(component));
        }

        /// <summary>
        /// The scope stays open across the definedness check and the query, so both see the same
        /// workspace state. An undefined base throws BOPropertyUndefinedException.
        /// </summary>
        public BOPropertyAttribute<bool> IsReadOnly(IComponentContext context)
        {
            using (OpenSynchronizationScope(context))
            {
                EnsureBaseIsDefined(context);
                return InternalIsReadOnly(context);
            }
        }

        public bool IsReadOnly(TObject component)
        {
            using (OpenSynchronizationScope(component))
            {
                EnsureBaseIsDefined(component);
                return InternalIsReadOnly(component);
            }
        }

        bool IBOPropertyDescriptorBase.IsReadOnly(IBOComponent component)
        {
            return IsReadOnly(GetActualComponent(component));
        }

        public BOPropertyAttribute<bool> IsCalculable(IComponentContext context)
        {
            using (OpenSynchronizationScope(context))
            {
                EnsureBaseIsDefined(context);
                return InternalIsCalculable(context);
            }
        }

        public bool IsCalculable(TObject component)
        {
            using (OpenSynchronizationScope(component))
            {
                EnsureBaseIsDefined(component);
                return InternalIsCalculable(component);
            }
        }

        bool IBOPropertyDescriptorBase.IsCalculable(IBOComponent component)
        {
            return IsCalculable(GetActualComponent(component));
        }

        public BOPropertyAttribute<bool> IsRequired(IComponentContext context)
        {
            using (OpenSynchronizationScope(context))
            {
                EnsureBaseIsDefined(context);
                return InternalIsRequired(context);
            }
        }

        public bool IsRequired(TObject component)
        {
            using (OpenSynchronizationScope(component))
            {
                EnsureBaseIsDefined(component);
                return InternalIsRequired(component);
            }
        }

        bool IBOPropertyDescriptorBase.IsRequired(IBOComponent component)
        {
            return IsRequired(GetActualComponent(component));
        }

        /// <summary>
        /// Unlike the other queries, this only validates its input and never throws for an
        /// undefined property. It also checks the actual descriptor (checkActualDescriptor: true).
        /// </summary>
        public BOPropertyAttribute<bool> IsUndefined(IComponentContext context)
        {
            using (OpenSynchronizationScope(context))
            {
                EnsureValidContext(context);
                return InternalIsUndefined(context);
            }
        }

        public bool IsUndefined(TObject component)
        {
            using (OpenSynchronizationScope(component))
            {
                EnsureValidComponent(component);
                return InternalIsUndefined(component);
            }
        }

        bool IBOPropertyDescriptorBase.IsUndefined(IBOComponent component)
        {
            return IsUndefined(GetActualComponent(component));
        }

        /// <summary>
        /// Both support flags come from the base descriptor, so indexed clones report the same
        /// values as their base.
        /// </summary>
        public bool SupportsValue => GetBaseDescriptor().CoreSupportsValue();

        public bool SupportsActualValue => GetBaseDescriptor().CoreSupportsActualValue();

        bool IBOPropertyDescriptorBase.HasValue(IBOComponent component)
        {
            return HasValue(GetActualComponent(component));
        }

        void IBOPropertyDescriptorBase.ClearValue(IBOComponent component)
        {
            ClearValue(GetActualComponent(component));
        }

        /// <summary>
        /// The binding holds the base descriptor, not this instance.
        /// </summary>
        public BOProperty BindTo(TObject component)
        {
            return new BOProperty(component, GetBaseDescriptor());
        }

        BOProperty IBOPropertyDescriptorBase.BindTo(IBOComponent component)
        {
            return BindTo(GetActualComponent(component));
        }

        object IBOPropertyDescriptor.GetValue(IBOComponent component)
        {
            return GetGenericValue(GetActualComponent(component));
        }

        object IBOPropertyDescriptor.GetActualValue(IBOComponent component)
        {
            return GetActualGenericValue(GetActualComponent(component));
        }

        void IBOPropertyDescriptor.SetValue(IBOComponent component, object value)
        {
            SetGenericValue(GetActualComponent(component), value);
        }

        /// <summary>
        /// Validates the component inside the scope, then applies the security check that
        /// InternalDemandEditPermissions describes.
        /// </summary>
        public void DemandEditPermissions(TObject component)
        {
            using (OpenSynchronizationScope(component))
            {
                EnsureValidComponent(component);
                InternalDemandEditPermissions(component);
            }
        }

        void IBOPropertyDescriptorBase.DemandEditPermissions(IBOComponent component)
        {
            DemandEditPermissions(GetActualComponent(component));
        }

        /// <summary>
        /// The Internal* methods always go through GetBaseDescriptor(), so callers get the base
        /// descriptor's answers whichever instance they start from.
        /// </summary>
        internal BOPropertyDescriptor<TObject> InternalGetActualDescriptor(IComponentContext context)
        {
            return GetBaseDescriptor().BaseGetActualDescriptor(context);
        }

        internal BOPropertyDescriptor<TObject> InternalGetActualDescriptor(TObject component)
        {
            return GetBaseDescriptor().BaseGetActualDescriptor(component);
        }

        internal BOPropertyAttribute<string> InternalGetDescription(IComponentContext context)
        {
            return GetBaseDescriptor().BaseGetDescription(context);
        }

        internal string InternalGetDescription(TObject component)
        {
            return GetBaseDescriptor().BaseGetDescription(component);
        }

        internal BOPropertyAttribute<bool> InternalIsReadOnly(IComponentContext context)
        {
            return GetBaseDescriptor().BaseIsReadOnly(context);
        }

        internal bool InternalIsReadOnly(TObject component)
        {
            return GetBaseDescriptor().BaseIsReadOnly(component);
        }

        internal BOPropertyAttribute<bool> InternalIsCalculable(IComponentContext context)
        {
            return GetBaseDescriptor().BaseIsCalculable(context);
        }

        internal bool InternalIsCalculable(TObject component)
        {
            return GetBaseDescriptor().BaseIsCalculable(component);
        }

        internal BOPropertyAttribute<bool> InternalIsRequired(IComponentContext context)
        {
            return GetBaseDescriptor().BaseIsRequired(context);
        }

        internal bool InternalIsRequired(TObject component)
        {
            return GetBaseDescriptor().BaseIsRequired(component);
        }

        /// <summary>
        /// The "Internal" pair also checks that the actual descriptor is valid, while the
        /// "InternalBase" pair asks only the base hook.
        /// </summary>
        internal BOPropertyAttribute<bool> InternalIsUndefined(IComponentContext context)
        {
            return IsUndefined(context, checkActualDescriptor: true);
        }

        internal bool InternalIsUndefined(TObject component)
        {
            return IsUndefined(component, checkActualDescriptor: true);
        }

        internal BOPropertyAttribute<bool> InternalBaseIsUndefined(IComponentContext context)
        {
            return IsUndefined(context, checkActualDescriptor: false);
        }

        internal bool InternalBaseIsUndefined(TObject component)
        {
            return IsUndefined(component, checkActualDescriptor: false);
        }

        /// <summary>
        /// Returns without a check when the target is Undefined, which is the default from
        /// GetSecurityTarget, or when property restrictions are off. Otherwise it demands Edit if
        /// the target's item set allows editing, and only Access if not. Unlike the attribute
        /// queries, the target comes from this instance.
        /// </summary>
        internal void InternalDemandEditPermissions(TObject component)
        {
            SecurityTarget securityTarget = GetSecurityTarget();
            if (securityTarget == SecurityTarget.Undefined)
            {
                return;
            }

            if (!SecurityContext.ApplyPropertyRestrictions)
            {
                return;
            }

            IComponentContext securityContext = component.Component.GetSecurityContext();
            PermissionSet required = (SecurityDescriptor.GetInfo(securityTarget).ItemSet.AllowEdit() ? PermissionSet.Edit : PermissionSet.Access);
            securityContext.DemandPermissions(securityTarget, required);
        }

        /// <summary>
        /// Default conversion for a source that is not a TObject: none, so the cast fails.
        /// </summary>
        protected virtual TObject CoreGetActualComponent(IBOComponent source)
        {
            throw new InvalidCastException();
        }

        /// <summary>
        /// Looks the description up by the id's name only, so every indexed variant of a property
        /// shares one description.
        /// </summary>
        protected virtual BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
        {
            return (BOPropertyAttribute<string>)BOPropertyDescription.GetEntry(id.Name).Value;
        }

        /// <summary>
        /// By default a calculable property counts as read-only. Overriding CoreIsCalculable
        /// therefore also changes read-only unless CoreIsReadOnly is overridden too.
        /// </summary>
        protected virtual BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
        {
            return CoreIsCalculable(context);
        }

        protected virtual bool CoreIsReadOnly(TObject component)
        {
            return CoreIsCalculable(component);
        }

        /// <summary>
        /// Default hooks: not calculable, not required, not undefined, value supported, no actual
        /// value, not a filter value type.
        /// </summary>
        protected virtual BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
        {
            return false;
        }

        protected virtual BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
        {
            return false;
        }

        protected virtual BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
        {
            return false;
        }

        protected virtual bool CoreSupportsValue()
        {
            return true;
        }

        protected virtual bool CoreSupportsActualValue()
        {
            return false;
        }

        protected virtual bool CoreIsFilterValueType()
        {
            return false;
        }

        /// <summary>
        /// Read from the base descriptor; None means that reading a value causes no data-loading
        /// step.
        /// </summary>
        internal CoreDataFlags DataAvailableFlags => GetBaseDescriptor().CoreDataAvailableFlags;

        protected virtual CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.None;

        /// <summary>
        /// Uses the component itself when it implements IComponentContext, and otherwise its
        /// GetContext().
        /// </summary>
        protected virtual IComponentContext GetPropertyContext(TObject component)
        {
            return (object)component as IComponentContext ?? component.GetContext();
        }

        /// <summary>
        /// Undefined turns off the permission demand in InternalDemandEditPermissions.
        /// </summary>
        protected virtual SecurityTarget GetSecurityTarget()
        {
            return SecurityTarget.Undefined;
        }

        private BOPropertyDescriptor<TObject> BaseGetActualDescriptor(IComponentContext context)
        {
            return CoreGetActualDescriptor(context);
        }

        /// <summary>
        /// A non-null context-level result wins; only null falls through to the component-level
        /// hook.
        /// </summary>
        private BOPropertyDescriptor<TObject> BaseGetActualDescriptor(TObject component)
        {
            return BaseGetActualDescriptor(component.GetContext()) ?? CoreGetActualDescriptor(component);
        }

        private BOPropertyAttribute<string> BaseGetDescription(IComponentContext context)
        {
            return CoreGetDescription(context);
        }

        /// <summary>
        /// A fixed context answer is final. Example: if the context gives the text "Price" marked
        /// as fixed, that text is returned and the component hook is never called; if it is not
        /// fixed, the component hook supplies the value.
        /// </summary>
        private string BaseGetDescription(TObject component)
        {
            BOPropertyAttribute<string> attribute = BaseGetDescription(component.GetContext());
            if (!attribute.IsFixed)
            {
                return CoreGetDescription(component);
            }
            return attribute.Value;
        }

        private BOPropertyAttribute<bool> BaseIsReadOnly(IComponentContext context)
        {
            return CoreIsReadOnly(context);
        }

        /// <summary>
        /// Same pattern as the description: a fixed context attribute decides, and otherwise
        /// CoreIsReadOnly(component) does. Protected, so subclass hooks can reuse the full lookup.
        /// </summary>
        protected bool BaseIsReadOnly(TObject component)
        {
            BOPropertyAttribute<bool> attribute = BaseIsReadOnly(component.GetContext());
            if (!attribute.IsFixed)
            {
                return CoreIsReadOnly(component);
            }
            return attribute.Value;
        }

        private BOPropertyAttribute<bool> BaseIsCalculable(IComponentContext context)
        {
            return CoreIsCalculable(context);
        }

        /// <summary>
        /// Same fixed-first resolution for the calculable flag.
        /// </summary>
        protected bool BaseIsCalculable(TObject component)
        {
            BOPropertyAttribute<bool> attribute = BaseIsCalculable(component.GetContext());
            if (!attribute.IsFixed)
            {
                return CoreIsCalculable(component);
            }
            return attribute.Value;
        }

        private BOPropertyAttribute<bool> BaseIsRequired(IComponentContext context)
        {
            return CoreIsRequired(context);
        }

        /// <summary>
        /// Same fixed-first resolution for the required flag.
        /// </summary>
        protected bool BaseIsRequired(TObject component)
        {
            BOPropertyAttribute<bool> attribute = BaseIsRequired(component.GetContext());
            if (!attribute.IsFixed)
            {
                return CoreIsRequired(component);
            }
            return attribute.Value;
        }

        private BOPropertyAttribute<bool> BaseIsUndefined(IComponentContext context)
        {
            return CoreIsUndefined(context);
        }

        /// <summary>
        /// Same fixed-first resolution for the undefined flag; this is the base-level check used by
        /// both IsUndefined overloads.
        /// </summary>
        protected bool BaseIsUndefined(TObject component)
        {
            BOPropertyAttribute<bool> attribute = BaseIsUndefined(component.GetContext());
            if (!attribute.IsFixed)
            {
                return CoreIsUndefined(component);
            }
            return attribute.Value;
        }

        /// <summary>
        /// Asks the component to load data only when the base descriptor declares flags for it.
        /// </summary>
        protected virtual void EnsureDataIsAvailable(TObject component)
        {
            CoreDataFlags dataAvailableFlags = DataAvailableFlags;
            if (dataAvailableFlags != CoreDataFlags.None)
            {
                component.Component.EnsureDataIsAvailable(dataAvailableFlags);
            }
        }

        /// <summary>
        /// The order matters: support and definedness are checked before any data is loaded, so no
        /// load runs for an unsupported or undefined property.
        /// </summary>
        protected void EnsureCanGetValue(TObject component)
        {
            EnsureSupportsValue();
            EnsureIsDefined(component);
            EnsureDataIsAvailable(component);
        }

        /// <summary>
        /// Read-only is judged by the base descriptor and throws the ReadOnly exception before the
        /// component is asked whether it is editing.
        /// </summary>
        protected virtual void EnsureCanSetValue(TObject component)
        {
            EnsureSupportsValue();
            EnsureIsDefined(component);
            if (InternalIsReadOnly(component))
            {
                throw BOPropertyExceptions.ReadOnly(component, this);
            }
            component.EnsureIsEditing();
        }

        /// <summary>
        /// Null is invalid. The same instance is valid. A different instance is valid only when its
        /// runtime type matches exactly, which is true for a clone made by ToIndexed.
        /// </summary>
        private bool IsValidActualDescriptor(BOPropertyDescriptor<TObject> actualDescriptor)
        {
            if (actualDescriptor != null)
            {
                if (this != actualDescriptor)
                {
                    return GetType() == actualDescriptor.GetType();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the base reports the property as defined, a non-base descriptor also needs a valid
        /// actual descriptor. The result is fixed only when a descriptor was resolved and the base
        /// attribute was fixed. Example: the base says defined and fixed, and the resolver returns
        /// null; the result is undefined and not fixed.
        /// </summary>
        private BOPropertyAttribute<bool> IsUndefined(IComponentContext context, bool checkActualDescriptor)
        {
            BOPropertyDescriptor<TObject> baseDescriptor = GetBaseDescriptor();
            BOPropertyAttribute<bool> boPropertyAttribute = baseDescriptor.BaseIsUndefined(context);
            if (!boPropertyAttribute && checkActualDescriptor && this != baseDescriptor)
            {
                BOPropertyDescriptor<TObject> bOPropertyDescriptor = baseDescriptor.BaseGetActualDescriptor(context);
                boPropertyAttribute = BOPropertyAttribute.Create(!IsValidActualDescriptor(bOPropertyDescriptor), bOPropertyDescriptor != null && boPropertyAttribute.IsFixed);
            }
            return boPropertyAttribute;
        }

        /// <summary>
        /// Component version of the same rule, without fixedness. When this is the base descriptor,
        /// the actual descriptor is never consulted.
        /// </summary>
        private bool IsUndefined(TObject component, bool checkActualDescriptor)
        {
            BOPropertyDescriptor<TObject> baseDescriptor = GetBaseDescriptor();
            bool isUndefined = baseDescriptor.BaseIsUndefined(component);
            if (!isUndefined && checkActualDescriptor && this != baseDescriptor)
            {
                isUndefined = !IsValidActualDescriptor(baseDescriptor.BaseGetActualDescriptor(component));
            }
            return isUndefined;
        }

        protected void EnsureIsDefined(IComponentContext context)
        {
            EnsureIsDefined(context, checkActualDescriptor: true);
        }

        protected void EnsureIsDefined(TObject component)
        {
            EnsureIsDefined(component, checkActualDescriptor: true);
        }

        protected void EnsureBaseIsDefined(IComponentContext context)
        {
            EnsureIsDefined(context, checkActualDescriptor: false);
        }

        protected void EnsureBaseIsDefined(TObject component)
        {
            EnsureIsDefined(component, checkActualDescriptor: false);
        }

        /// <summary>
        /// The context version throws with a null component, because there is only a context to
        /// report.
        /// </summary>
        private void EnsureIsDefined(IComponentContext context, bool checkActualDescriptor)
        {
            EnsureValidContext(context);
            if (IsUndefined(context, checkActualDescriptor))
            {
                throw new BOPropertyUndefinedException(this, null);
            }
        }

        /// <summary>
        /// Validates the component before testing whether it is defined, and puts the component in
        /// the exception.
        /// </summary>
        private void EnsureIsDefined(TObject component, bool checkActualDescriptor)
        {
            EnsureValidComponent(component);
            if (IsUndefined(component, checkActualDescriptor))
            {
                throw new BOPropertyUndefinedException(this, component);
            }
        }

        protected void EnsureValidContext(IComponentContext context)
        {
            BOPropertyUtils.EnsureValidContext(context);
        }

        protected void EnsureValidComponent(TObject component)
        {
            BOPropertyUtils.EnsureValidComponent(component);
        }

        /// <summary>
        /// Depends on the base descriptor's CoreSupportsValue, so a subclass can block all value
        /// access by overriding that hook.
        /// </summary>
        protected void EnsureSupportsValue()
        {
            if (!SupportsValue)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The caller owns the returned scope and disposes it through using, so the scope covers
        /// validation and the query together.
        /// </summary>
        protected static Workspace.SynchronizationScope OpenSynchronizationScope(IComponentContext context)
        {
            return context.Workspace.OpenSynchronizationScope();
        }

        /// <summary>
        /// Resolves the workspace through the component's context.
        /// </summary>
        protected static Workspace.SynchronizationScope OpenSynchronizationScope(IBOComponent component)
        {
            return OpenSynchronizationScope(component.GetContext());
        }
    }
}
