/*
 * Lets a loader class declare a lookup name and reads that name back by reflection.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataLoaderNameAttribute : Attribute
    {
        public DataLoaderNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }


    public static class Extensions
    {
        public static string GetDataLoaderName(this Type type)
        {
            // Inherit is true, so a subclass picks up a base class's attribute; a type with none
            // yields an empty name.
            var attributes = type.GetCustomAttributes(typeof(DataLoaderNameAttribute), true);
            if (attributes.Length == 0)
                return string.Empty;

            return ((DataLoaderNameAttribute)attributes[0]).Name;
        }
    }
}
