/*
 * Attribute holding a single bool, read back through IValueProvider<bool>.Value. It is allowed
 * once on a class and is inherited by subclasses.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMCollectionIsLockableAttribute : Attribute,
        IValueProvider<bool> {

        public BMCollectionIsLockableAttribute(bool value) {
            this.Value = value;
        }

        public bool Value {
            get; private set;
        }
    }
}
