/*
 * Declares one attribute class per optional data-model feature, thirteen in all, each derived from
 * DataModel.SupportAttribute. Each class only overrides Value, returning the matching static
 * Supports flag of DataModel. Because Value reads the flag on every access, it reports the current
 * setting rather than one captured when the attribute instance was created.
 */
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Data
{
    /// <summary>
    /// This class only groups the nested attributes and has no members of its own.
    /// </summary>
    public static class DataModelSupport
    {
        public sealed class AccountingCalendarAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                // The flag is read live, so a later change to DataModel.SupportsAccountingCalendar
                // shows here too.
                get { return DataModel.SupportsAccountingCalendar; }
            }
        }

        public sealed class RateBandAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsRateBand; }
            }
        }

        public sealed class CompositeRateAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsCompositeRate; }
            }
        }

        public sealed class TMRateAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                // The same live read applies to each attribute below: every Value property returns
                // its DataModel flag when it is read.
                get { return DataModel.SupportsTMRate; }
            }
        }

        public sealed class WorkScheduleAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsWorkSchedule; }
            }
        }

        public sealed class RateModifierAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsRateModifier; }
            }
        }

        public sealed class BurdenCapAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsBurdenCap; }
            }
        }

        public sealed class RateCardAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsRateCard; }
            }
        }

        public sealed class DirectRateOverrideAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsDirectRateOverride; }
            }
        }

        public sealed class BurdenRateOverrideAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsBurdenRateOverride; }
            }
        }

        public sealed class TPERateTableAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsTPERateTable; }
            }
        }

        public sealed class CostBaseDateAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                get { return DataModel.SupportsCostBaseDate; }
            }
        }

        public sealed class ProjectAttribute : DataModel.SupportAttribute
        {
            public override bool Value
            {
                // Like the others, this attribute returns DataModel.SupportsProject at the moment
                // Value is read.
                get { return DataModel.SupportsProject; }
            }
        }
    }
}
