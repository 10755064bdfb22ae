/*
 * Class attribute that stores one Type and exposes it through IValueProvider<Type>. It is allowed
 * once per class and is inherited.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BOBaseModelTypeAttribute : Attribute,
        IValueProvider<Type> {

        public BOBaseModelTypeAttribute(Type value) {
            this.Value = value;
        }

        public Type Value {
            get; private set;
        }
    }
}
