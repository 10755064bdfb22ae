/*
 * Attribute storing one bool for a class, available through IValueProvider<bool>.Value. It is
 * single-use and inherited by derived classes.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMObjectSupportsPartialContentAttribute : Attribute,
        IValueProvider<bool> {

        public BMObjectSupportsPartialContentAttribute(bool value) {
            this.Value = value;
        }

        public bool Value {
            get; private set;
        }
    }
}
