/*
 * Provides comparers that match and order key-surrogate values through their own IKeySurrogate
 * methods, plus default comparison of a key against a value that either is a key or exposes one
 * through IKeyProvider. GetEqualityComparer and GetComparer hand out one shared instance per
 * surrogate type. DefaultKeyEquals and DefaultCompareKeyTo go through CompareHelper, whose
 * instance per key/value type pair is chosen by reflection on first use, so later calls reuse that
 * choice.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core.Collections {
    public static class KeySurrogate {
        /// <summary>
        /// Adapts IKeySurrogate to IEqualityComparer by calling KeyEquals and GetKeyHashCode on the
        /// first argument, so for a reference-type surrogate that argument must not be null.
        /// </summary>
        [Serializable]
        private sealed class EqualityComparer<TKeySurrogate>
            : IEqualityComparer<TKeySurrogate>
            where TKeySurrogate : IKeySurrogate
        {
            /// <summary>
            /// One instance serves every caller for a given TKeySurrogate, and the private
            /// constructor keeps it the only one.
            /// </summary>
            internal static readonly EqualityComparer<TKeySurrogate> Instance = new EqualityComparer<TKeySurrogate>();

            private EqualityComparer() { }

            public bool Equals(TKeySurrogate x, TKeySurrogate y) {
                return x.KeyEquals(y);
            }

            public int GetHashCode(TKeySurrogate obj) {
                return obj.GetKeyHashCode();
            }
        }

        [Serializable]
        private sealed class Comparer<TKeySurrogate>
            : IComparer<TKeySurrogate>
            where TKeySurrogate : IKeySurrogate
        {
            internal static readonly Comparer<TKeySurrogate> Instance = new Comparer<TKeySurrogate>();

            private Comparer() { }

            public int Compare(TKeySurrogate x, TKeySurrogate y) {
                return x.CompareKeyTo(y);
            }
        }

        public static IEqualityComparer<TKeySurrogate> GetEqualityComparer<TKeySurrogate>()
            where TKeySurrogate : IKeySurrogate
        {
            return EqualityComparer<TKeySurrogate>.Instance;
        }

        public static IComparer<TKeySurrogate> GetComparer<TKeySurrogate>()
            where TKeySurrogate : IKeySurrogate
        {
            return Comparer<TKeySurrogate>.Instance;
        }

        public static bool DefaultKeyEquals<TKey, TValue>(TKey key, TValue value) {
            return CompareHelper<TKey, TValue>.Instance.KeyEquals(key, value);
        }

        public static int DefaultCompareKeyTo<TKey, TValue>(TKey key, TValue value) {
            return CompareHelper<TKey, TValue>.Instance.CompareKeyTo(key, value);
        }

        /// <summary>
        /// Fully qualified because the nested EqualityComparer and Comparer classes above would
        /// otherwise be picked up by these names.
        /// </summary>
        private static bool DefaultEquals<T>(T x, T y) {
            return System.Collections.Generic.EqualityComparer<T>.Default.Equals(x, y);
        }

        private static int DefaultCompare<T>(T x, T y) {
            return System.Collections.Generic.Comparer<T>.Default.Compare(x, y);
        }

        private class CompareHelper<TKey, TValue> {
            internal static readonly CompareHelper<TKey, TValue> Instance
                = CreateInstance();

            /// <summary>
            /// Runs once per TKey/TValue pair through the static field initializer. Example: with
            /// TKey object and TValue string, string is assignable to object, so ToKey is built.
            /// With TKey int and a TValue that implements IKeyProvider&lt;int&gt;, ToKeyProvider is
            /// built. With TKey int and TValue object, the base class is used.
            /// </summary>
            private static CompareHelper<TKey, TValue> CreateInstance() {
                var keyType = typeof(TKey);
                var valueType = typeof(TValue);
                // The constraints on ToKey and ToKeyProvider cannot be stated for open TKey/TValue
                // here. The closed type is therefore built with MakeGenericType, after this test
                // confirms the constraint holds. Passing true lets Activator use constructors that
                // are not public.
                if (keyType.IsAssignableFrom(valueType))
                    return (CompareHelper<TKey, TValue>)Activator.CreateInstance(typeof(CompareHelpers.ToKey<,>).MakeGenericType(keyType, valueType), true);
                if (typeof(IKeyProvider<TKey>).IsAssignableFrom(valueType))
                    return (CompareHelper<TKey, TValue>)Activator.CreateInstance(typeof(CompareHelpers.ToKeyProvider<,>).MakeGenericType(keyType, valueType), true);
                return new CompareHelper<TKey, TValue>();
            }

            protected CompareHelper() { }


            public virtual bool KeyEquals(TKey key, TValue value) {
                // The provider test runs before the key test. A value that is neither gives false
                // here, while CompareKeyTo throws for it.
                if (value is IKeyProvider<TKey>)
                    return DefaultEquals(key, ((IKeyProvider<TKey>)value).Key);
                // The cast goes through object because C# allows no direct conversion between two
                // unrelated type parameters.
                return value is TKey && DefaultEquals(key, (TKey)(object)value);
            }

            public virtual int CompareKeyTo(TKey key, TValue value) {
                if (value is IKeyProvider<TKey>)
                    return DefaultCompare(key, ((IKeyProvider<TKey>)value).Key);
                if (value is TKey)
                    return DefaultCompare(key, (TKey)(object)value);
                throw new NotSupportedException();
            }
        }
        
        private static class CompareHelpers {
            internal sealed class ToKey<TKey, TValue> : CompareHelper<TKey, TValue> where TValue : TKey {
                public override bool KeyEquals(TKey key, TValue value) {
                    return DefaultEquals(key, (TKey)(object)value);
                }

                public override int CompareKeyTo(TKey key, TValue value) {
                    return DefaultCompare(key, (TKey)(object)value);
                }
            }

            internal sealed class ToKeyProvider<TKey, TValue> : CompareHelper<TKey, TValue> where TValue : IKeyProvider<TKey> {
                public override bool KeyEquals(TKey key, TValue value) {
                    return DefaultEquals(key, value.Key);
                }

                public override int CompareKeyTo(TKey key, TValue value) {
                    return DefaultCompare(key, value.Key);
                }
            }
        }
    }
}
