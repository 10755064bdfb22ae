/*
 * Data-less class marker, allowed once and inherited by subclasses.
 */
namespace VALNOTEC.ProPricer.Model.Core {
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    internal sealed class BMRedirectParentAttribute : System.Attribute {
    }
}
