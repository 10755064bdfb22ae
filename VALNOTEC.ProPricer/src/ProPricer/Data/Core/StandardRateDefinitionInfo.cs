/*
 * Lets an entity class declare StandardRateDefinitionFlags through an attribute.
 * StandardRateDefinitionInfo<TEntity> reads that attribute once per entity type, in its static
 * constructor, and answers questions from the cached value. The attribute is inherited, so derived
 * entity classes share their base's setting unless they declare their own.
 */
using System;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    internal sealed class StandardRateDefinitionFlagsAttribute : Attribute, IValueProvider<StandardRateDefinitionFlags>
    {
        private StandardRateDefinitionFlags value;
        public StandardRateDefinitionFlagsAttribute(StandardRateDefinitionFlags value) { this.value = value; }
        public StandardRateDefinitionFlags Value { get { return this.value; } }
    }
    internal static class StandardRateDefinitionInfo<TEntity>
    {
        private static readonly StandardRateDefinitionFlags flags;
        static StandardRateDefinitionInfo()
        {
            // StandardRateDefinitionFlags.Default is used when neither TEntity nor any of its
            // bases carries the attribute.
            flags = typeof(TEntity).GetAttributeValue<StandardRateDefinitionFlagsAttribute, StandardRateDefinitionFlags>() ?? StandardRateDefinitionFlags.Default;
        }

        public static bool SupportsDefaultRate()
        {
            // A default rate is supported unless the NoDefaultRate bit is set.
            return (flags & StandardRateDefinitionFlags.NoDefaultRate) == 0;
        }
    }
}
