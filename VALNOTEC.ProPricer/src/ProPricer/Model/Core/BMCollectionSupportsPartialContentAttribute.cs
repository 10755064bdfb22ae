/*
 * Class-level attribute with one bool, exposed as IValueProvider<bool>.Value. No more than one is
 * allowed per class, and derived classes inherit it.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMCollectionSupportsPartialContentAttribute : Attribute,
        IValueProvider<bool> {

        public BMCollectionSupportsPartialContentAttribute(bool value) {
            this.Value = value;
        }

        public bool Value {
            get; private set;
        }
    }
}
