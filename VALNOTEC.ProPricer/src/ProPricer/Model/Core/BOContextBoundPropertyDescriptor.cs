/*
 * Defines a property descriptor that does no value handling itself and forwards each value
 * operation to a per-component descriptor found through the base class's GetActualDescriptor. It
 * reports object as its value type and serves as its own base descriptor, so attribute queries run
 * against it while reads and writes go to the resolved descriptor.
 */
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Model.Core
{
    public abstract class BOContextBoundPropertyDescriptor<TObject> : BOPropertyDescriptor<TObject> where TObject : IBOComponent
    {
        internal BOContextBoundPropertyDescriptor(BOPropertyId id) : base(id)
        {
        }

        public sealed override Type ValueType => typeof(object);

        /// <summary>
        /// Each value member checks the component and resolves the target descriptor again on every
        /// call.
        /// </summary>
        public sealed override bool HasValue(TObject component)
        {
            return GetActualDescriptor(component).HasValue(component);
        }

        public sealed override void ClearValue(TObject component)
        {
            GetActualDescriptor(component).ClearValue(component);
        }

        public sealed override object GetGenericValue(TObject component)
        {
            return GetActualDescriptor(component).GetGenericValue(component);
        }

        public sealed override object GetActualGenericValue(TObject component)
        {
            return GetActualDescriptor(component).GetActualGenericValue(component);
        }

        public sealed override void SetGenericValue(TObject component, object value)
        {
            GetActualDescriptor(component).SetGenericValue(component, value);
        }

        public sealed override BOPropertyDescriptor<TObject> GetBaseDescriptor()
        {
            return this;
        }

        /// <summary>
        /// Because this returns null at the context level, BaseGetActualDescriptor(TObject) falls
        /// back to the lookup that is given the component itself.
        /// </summary>
        protected override BOPropertyDescriptor<TObject> CoreGetActualDescriptor(IComponentContext context)
        {
            return null;
        }
    }
}
