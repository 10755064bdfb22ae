using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Relates the model's component classes to the members of component enumerations such as
    /// CoreComponentType and ChangeLogTarget: a member stands for the model class of the same name.
    /// A class without a member of its own takes the member of its nearest base class that has
    /// one.
    /// </summary>
    internal static class CoreComponentDescriptor
    {
        private static readonly Map<Type, CoreComponentType> componentTypes = CreateTypeMap(EnumDescriptor.GetValues<CoreComponentType>().Where(item => item != CoreComponentType.Undefined));

        internal static CoreComponentType GetComponentType(object item)
        {
            return GetComponentType(item.GetType());
        }

        internal static CoreComponentType GetComponentType(Type type)
        {
            lock (componentTypes)
            {
                CoreComponentType result;
                if (componentTypes.TryGetValue(type, out result))
                    return result;
                // A derived class is filed under the member found for it, so the walk up the
                // base classes is made once per class.
                result = type.BaseType != null ? GetComponentType(type.BaseType) : CoreComponentType.Undefined;
                componentTypes.Add(type, result);
                return result;
            }
        }

        /// <summary>
        /// Maps each model class named like one of the given members to that member. Classes are
        /// looked for in the model namespaces of this assembly, the model namespace itself first.
        /// </summary>
        internal static Map<Type, TEnum> CreateTypeMap<TEnum>(IEnumerable<TEnum> members)
        {
            const string modelNamespace = "VALNOTEC.ProPricer.Model";
            var types = new Dictionary<string, Type>();
            foreach (var type in typeof(CoreComponentDescriptor).Assembly.GetTypes()
                .Where(item => item.IsClass && item.Namespace != null && item.Namespace.StartsWith(modelNamespace, StringComparison.Ordinal))
                .OrderBy(item => item.Namespace == modelNamespace ? 0 : 1))
            {
                var name = type.IsGenericType ? type.Name.Substring(0, type.Name.IndexOf('`')) : type.Name;
                if (!type.IsNested && !types.ContainsKey(name))
                    types.Add(name, type);
            }

            var result = new Map<Type, TEnum>();
            foreach (var member in members)
            {
                Type type;
                if (types.TryGetValue(member.ToString(), out type) && !result.ContainsKey(type))
                    result.Add(type, member);
            }
            return result;
        }
    }
}
