/*
 * Data-less class marker, allowed once and not inherited.
 */
using System;

namespace VALNOTEC.ProPricer.Model.Core {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class BMSingletonAttribute : Attribute {
    }
}
