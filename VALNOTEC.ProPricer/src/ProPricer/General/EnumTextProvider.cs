/*
 * Maps enum values to display text and descriptions through a text provider chosen per enum type
 * by an attribute. An enum opts in by carrying EnumTextProviderAttribute with a provider type;
 * EnumTextProvider<TEnum> reads that attribute once per enum type and caches the provider obtained
 * from TextProvider.GetProvider, or null when there is no attribute. The extension methods build a
 * key from the enum type name and the value's name and ask the cached provider for it. The generic
 * overloads reach the cache directly, while the Enum overloads find it by reflection through
 * GetProvider.
 */
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.General
{
    [System.Diagnostics.DebuggerStepThrough]
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumTextProviderAttribute : Attribute
    {
        private readonly Type providerType;

        /// <summary>
        /// Null is rejected here, so every attribute read later carries a provider type.
        /// </summary>
        public EnumTextProviderAttribute(Type providerType)
        {
            if (providerType == null)
                throw new ArgumentNullException(nameof(providerType));

            this.providerType = providerType;
        }

        public Type ProviderType => providerType;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static class EnumTextProvider
    {
        public static string GetText<TEnum>(this TEnum value) where TEnum : struct, Enum
            => GetText(typeof(TEnum), value.ToString(), EnumTextProvider<TEnum>.Instance);

        public static string GetText(this Enum value)
        {
            var type = value.GetType();
            return GetText(type, value.ToString(), GetProvider(type));
        }

        /// <summary>
        /// With no provider the value name itself is the text. Otherwise the key is type name,
        /// underscore, value name: Month of an enum named TimeUnit asks for "TimeUnit_Month", and
        /// an undefined numeric value becomes its number, such as "TimeUnit_7". Whatever the
        /// provider returns, including null, is passed back.
        /// </summary>
        private static string GetText(Type enumType, string value, ITextProvider textProvider)
        {
            if (textProvider == null)
                return value;

            var key = enumType.Name + "_" + value;
            return textProvider.GetValue(key);
        }

        public static string GetDescription<TEnum>(this TEnum value) where TEnum : struct, Enum
            => GetDescription(typeof(TEnum), value.ToString(), EnumTextProvider<TEnum>.Instance);

        public static string GetDescription(Enum value)
        {
            var type = value.GetType();
            return GetDescription(type, value.ToString(), GetProvider(type));
        }

        /// <summary>
        /// Unlike GetText, a missing provider gives null rather than a fallback, and the key gains
        /// a "_Description" suffix, as in "TimeUnit_Month_Description".
        /// </summary>
        private static string GetDescription(Type enumType, string value, ITextProvider textProvider)
        {
            if (textProvider == null)
                return null;

            var key = enumType.Name + "_" + value + "_Description";
            return textProvider.GetValue(key);
        }

        public static ITextProvider GetProvider(Type enumType)
        {
            if (enumType == null)
                throw new ArgumentNullException(nameof(enumType));

            if (!enumType.IsEnum)
                throw new ArgumentException("Type is not an enum.", nameof(enumType));

            // Closing the generic cache over the runtime enum type lets non-generic callers share
            // the same provider instance as the generic overloads; the StringComparison argument
            // only serves nameof and has no effect.
            var type = typeof(EnumTextProvider<>).MakeGenericType(enumType);
            var field = type.GetField(nameof(EnumTextProvider<StringComparison>.Instance), BindingFlags.Static | BindingFlags.Public);

            var result = field.GetValue(null);

            return (ITextProvider)result;
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static class EnumTextProvider<TEnum> where TEnum : struct, Enum
    {
        public static readonly ITextProvider Instance = EnumTextProvider<TEnum>.CreateInstance();

        private static ITextProvider CreateInstance()
        {
            ITextProvider result = null;

            // A null result, meaning no attribute, is cached too, so GetText falls back to value
            // names for this enum.
            var attribute = (EnumTextProviderAttribute)Attribute.GetCustomAttribute(typeof(TEnum), typeof(EnumTextProviderAttribute));
            if (attribute != null)
                result = TextProvider.GetProvider(attribute.ProviderType);

            return result;
        }
    }
}
