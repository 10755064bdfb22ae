/*
 * Keeps one instance per provider type: TextProvider<TProvider> creates it on first use, and the
 * non-generic GetProvider reaches that same instance by reflection when the type is known only at
 * run time. GetEntry pairs the instance with a key as a TextEntry.
 */
using System;
using System.Reflection;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.General
{
    [System.Diagnostics.DebuggerStepThrough]
    public static class TextProvider
    {
        public static ITextProvider GetProvider(Type providerType)
        {
            if (providerType == null)
                throw new ArgumentNullException(nameof(providerType));

            // The type argument must satisfy the ITextProvider constraint when closed; a type that
            // does not makes MakeGenericType throw ArgumentException.
            var type = typeof(TextProvider<>).MakeGenericType(providerType);
            var field = type.GetField(nameof(TextProvider<ITextProvider>.Instance), BindingFlags.Static | BindingFlags.Public);

            var result = field.GetValue(null);

            return (ITextProvider)result;
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static class TextProvider<TProvider> where TProvider : ITextProvider
    {
        public static readonly TProvider Instance = TextProvider<TProvider>.CreateInstance();

        private static TProvider CreateInstance()
        {
            // The true argument allows a non-public parameterless constructor; an exception from
            // it surfaces as TypeInitializationException on first access to Instance.
            var instance = (TProvider)Activator.CreateInstance(typeof(TProvider), true);
            return instance;
        }

        public static TextEntry GetEntry(string key)
        {
            return new TextEntry(TextProvider<TProvider>.Instance, key);
        }
    }
}
