/*
 * Pairs a rate value with the source that supplied it; a rate with no source is undefined, and the
 * default struct value is that undefined state.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public struct Rate
    {
        private IRateSource source;
        private double value;

        internal Rate(IRateSource source, double value)
        {
            this.source = source;
            this.value = value;
        }

        public bool IsDefined
        { get { return this.source != null; } }
        public bool IsDefault
        { get { return this.source is StandardRateDefinition || this.source is StandardRateOverrideDefinition; } }
        public IRateSource Source
        { get { return this.source; } }
        public double Value
        { get { return this.value; } }

        /// <summary>
        /// Maps an undefined rate to null so its zero value is not mistaken for a real rate.
        /// </summary>
        public double? ToNullable()
        {
            if (!IsDefined)
                return null;
            else
                return Value;
        }

        public static readonly Rate Undefined = default(Rate);
    }
}
