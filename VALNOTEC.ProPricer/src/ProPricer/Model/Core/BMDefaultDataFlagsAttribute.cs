/*
 * Attribute that carries one CoreDataFlags value on a class and exposes it through
 * IValueProvider<CoreDataFlags>. It is allowed once and inherited by derived classes.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;
    using VALNOTEC.Core;
    using VALNOTEC.ProPricer.Data.Core;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMDefaultDataFlagsAttribute : Attribute,
        IValueProvider<CoreDataFlags> {

        public BMDefaultDataFlagsAttribute(CoreDataFlags value) {
            this.Value = value;
        }

        public CoreDataFlags Value {
            get; private set;
        }
    }
}
