/*
 * Decides, per member, whether it maps to a column, the column's name, its data flags and its data
 * scope. Each public method passes to a protected virtual Core method, so subclasses such as
 * NamedEntityData.Descriptor can override single decisions. The defaults come from attributes
 * first and fixed rules second. Default is the descriptor used when a type names no descriptor of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal abstract class DataDescriptor
    {
        /// <summary>
        /// Shortens the automatic names: for example a field unitOfMeasure becomes "UnitOfMeasure"
        /// and then "UM". An explicit DataColumnName skips this map.
        /// </summary>
        private static readonly Dictionary<string, string> DefaultDataColumnNameMap = new Dictionary<string, string>
        {
            { "BurdenPoolId", "BurPoolId" },
            { "ResourceClassId", "ResClassId" },
            { "ResourceGroupId", "ResGroupId" },
            { "DirectRateTableId", "DirRateTableId" },
            { "BurdenRateTableId", "BurRateTableId" },
            { "ScheduledRateTableId", "SchedRateTableId" },
            { "ScheduledRateId", "SchedRateId" },
            { "UnitOfMeasure", "UM" },
            { "AccessTags", "AccessTagSetId" }
        };

        // Static members

        public static readonly DataDescriptor Default = new DefaultDescriptor();

        // Type-specific: public members

        public bool IsSupported(MemberInfo member)
        {
            return this.IsSupportedCore(member);
        }

        public string GetColumnName(MemberInfo member)
        {
            return this.GetColumnNameCore(member);
        }

        public CoreDataFlags? GetDataFlags(MemberInfo member)
        {
            return this.GetDataFlagsCore(member);
        }

        public CoreDataFlags? GetDataFlags(Type type)
        {
            return this.GetDataFlagsCore(type);
        }

        public DataScope GetDataScope(MemberInfo member)
        {
            return this.GetDataScopeCore(member);
        }

        // Type-specific: protected members

        protected virtual bool IsSupportedCore(MemberInfo member)
        {
            // With no DataColumn attribute, fields are columns and properties are not.
            return IsDataColumn(member);
        }

        protected virtual string GetColumnNameCore(MemberInfo member)
        {
            var customNameAttribute = member.GetCustomAttribute<DataColumnNameAttribute>();
            if (customNameAttribute != null)
                return customNameAttribute.Value ?? GetAutoColumnName(member);

            string autoName = GetAutoColumnName(member);
            return DefaultDataColumnNameMap.TryGetValue(autoName, out string shortName) ? shortName : autoName;
        }

        protected virtual CoreDataFlags? GetDataFlagsCore(MemberInfo member)
        {
            // A DataFlags attribute on the member wins. Otherwise the member's type is checked
            // through this same descriptor's virtual type overload: first the type's own
            // attribute, then the custom-field container rule.
            return GetDefinedDataFlags(member) ?? GetDataFlags(member.GetMemberType());
        }

        protected virtual CoreDataFlags? GetDataFlagsCore(Type type)
        {
            return GetDefinedDataFlags(type) ?? GetDefaultDataFlags(type);
        }

        protected virtual DataScope GetDataScopeCore(MemberInfo member)
        {
            return GetDefinedDataScope(member) ?? GetDefaultDataScope(member);
        }

        // Type-specific: private members

        private static bool IsDataColumn(MemberInfo member)
        {
            var columnAttribute = member.GetCustomAttribute<DataColumnAttribute>();
            // For example, a property with no attribute gives false, and [DataColumn(false)] on a
            // field gives false.
            return columnAttribute == null ? member.MemberType == MemberTypes.Field : columnAttribute.Value;
        }

        private static string GetAutoColumnName(MemberInfo member)
        {
            string name = member.Name;
            // Only the first character is raised to upper case, so "burdenPoolId" becomes
            // "BurdenPoolId", which the map then turns into "BurPoolId".
            if (char.IsLower(name[0]))
            {
                char[] chars = name.ToCharArray();
                chars[0] = char.ToUpper(chars[0]);
                name = new string(chars);
            }
            return name;
        }

        private static CoreDataFlags? GetDefinedDataFlags(MemberInfo member)
        {
            var flagsAttribute = member.GetCustomAttribute<DataFlagsAttribute>();
            return flagsAttribute == null ? (CoreDataFlags?)null : flagsAttribute.Value;
        }

        private static CoreDataFlags? GetDefaultDataFlags(Type type)
        {
            // Only this exact container type gets a default, CustomFields; every other type
            // without the attribute gets null.
            return type == typeof(DataContainer<DataRecord<CustomFieldData>>) ? CoreDataFlags.CustomFields : (CoreDataFlags?)null;
        }

        private static DataScope? GetDefinedDataScope(MemberInfo member)
        {
            return member.GetCustomAttribute<DataScopeAttribute>()?.Value;
        }

        private static DataScope GetDefaultDataScope(MemberInfo member)
        {
            // A string member named OriginalName is limited to the Create and Read scopes; every
            // other member gets All.
            if (member.Name == "OriginalName" && member.GetMemberType() == typeof(string))
                return DataScope.Create | DataScope.Read;

            return DataScope.All;
        }

        // Helper types

        private sealed class DefaultDescriptor : DataDescriptor
        {
            public DefaultDescriptor() { }
        }
    }
}
