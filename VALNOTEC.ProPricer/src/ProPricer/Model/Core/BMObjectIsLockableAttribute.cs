/*
 * Class marker with one bool value exposed through IValueProvider<bool>. A class may carry only
 * one, and subclasses inherit it.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMObjectIsLockableAttribute : Attribute,
        IValueProvider<bool> {

        public BMObjectIsLockableAttribute(bool value) {
            this.Value = value;
        }

        public bool Value {
            get; private set;
        }
    }
}
