using System;
using System.Linq.Expressions;
using System.Reflection;

namespace VALNOTEC.Core
{
    /// <summary>
    /// Creates objects through their parameterless constructor, public or not, so types that
    /// allow creation only through their managers can still be made by them.
    /// </summary>
    public static class DefaultFactory<T>
    {
        private static readonly Func<T> create = DefaultFactory.CreateFactory<T>();

        public static T CreateInstance()
        {
            return create();
        }
    }

    public static class DefaultFactory
    {
        private const BindingFlags ConstructorFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A delegate that calls the parameterless constructor of T; a type without one throws
        /// MissingMethodException here.
        /// </summary>
        public static Func<T> CreateFactory<T>()
        {
            if (typeof(T).IsValueType)
                return () => default(T);
            var constructor = typeof(T).GetConstructor(ConstructorFlags, null, Type.EmptyTypes, null);
            if (constructor == null)
                throw new MissingMethodException(typeof(T).FullName, ".ctor");
            return Expression.Lambda<Func<T>>(Expression.New(constructor)).Compile();
        }

        /// <summary>
        /// A delegate that calls the constructor of T taking one TArg.
        /// </summary>
        public static Func<TArg, T> CreateFactory<T, TArg>()
        {
            var constructor = typeof(T).GetConstructor(ConstructorFlags, null, new[] { typeof(TArg) }, null);
            if (constructor == null)
                throw new MissingMethodException(typeof(T).FullName, ".ctor");
            var argument = Expression.Parameter(typeof(TArg), "argument");
            return Expression.Lambda<Func<TArg, T>>(Expression.New(constructor, argument), argument).Compile();
        }
    }
}
