/*
 * Attributes that adjust how reflection maps data classes and members to storage. DataDescriptor
 * reads DataColumn, DataColumnName, DataFlags and DataScope from members, and
 * DataDescriptorServices reads DataDescriptorType to choose the descriptor. Each one can appear at
 * most once on a target and is not inherited. The remaining attributes act only as markers or
 * settings for other code.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// DataDescriptorServices creates Value through Activator.CreateInstance with non-public
    /// constructors allowed, so it must be a DataDescriptor subclass with a parameterless
    /// constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataDescriptorTypeAttribute : Attribute
    {
        public readonly Type Value;
        public DataDescriptorTypeAttribute(Type value) { this.Value = value; }
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataFlagsAttribute : Attribute
    {
        public readonly CoreDataFlags Value;
        /// <summary>
        /// With no argument this marks the member as Master data.
        /// </summary>
        public DataFlagsAttribute(CoreDataFlags value = CoreDataFlags.Master) { this.Value = value; }
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataSetAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataContainerAttribute : Attribute
    {
        public bool ApplyPrefix { get; set; }
    }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataColumnAttribute : Attribute
    {
        public readonly bool Value;
        /// <summary>
        /// True forces a member to be a column and false excludes it. Without this attribute only
        /// fields count as columns, never properties.
        /// </summary>
        public DataColumnAttribute(bool value = true) { this.Value = value; }
    }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class ClobAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class AutoNumberAttribute : Attribute
    {
        public int Seed;
    }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataColumnNameAttribute : Attribute
    {
        public readonly string Value;
        /// <summary>
        /// A null value is allowed; DataDescriptor then falls back to the automatic name and skips
        /// the short-name map.
        /// </summary>
        public DataColumnNameAttribute(string value) { this.Value = value; }
    }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class DataScopeAttribute : Attribute
    {
        public readonly DataScope Value;
        /// <summary>
        /// If this attribute is absent, DataDescriptor picks the scope from its defaults.
        /// </summary>
        public DataScopeAttribute(DataScope value = DataScope.All) { this.Value = value; }
    }
}
