using System;

namespace VALNOTEC.Core
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Tells whether a value of the type can be used as a <typeparamref name="T"/>.
        /// </summary>
        public static bool Is<T>(this Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }
    }
}
