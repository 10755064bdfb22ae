/*
 * Class marker that holds one bool and exposes it through IValueProvider<bool>. It may appear once
 * per class, and derived classes inherit it.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMCollectionIsAutoLoadableAttribute : Attribute,
        IValueProvider<bool> {

        public BMCollectionIsAutoLoadableAttribute(bool value) {
            this.Value = value;
        }

        public bool Value {
            get; private set;
        }
    }
}
