/*
 * Resolves the name of a group reader type. It uses the name from a DataGroupReaderNameAttribute
 * on the class or a base class when one is found, and otherwise the type name without its reader
 * suffix, through DataGroupReader.GetName.
 */
using System;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataGroupReaderNameAttribute : Attribute
    {
        public DataGroupReaderNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class Extensions {
        public static string GetDataGroupReaderName(this Type type) {
            var attributs = type.GetCustomAttributes(typeof(DataGroupReaderNameAttribute), true);
            if (attributs.Length == 0) {
                return DataGroupReader.GetName (type);
            }

            return ((DataGroupReaderNameAttribute)attributs[0]).Name;
        }
    }
}
