/*
 * Extends a resource rate table element with a rate period, an optional fee and a fiscal-year
 * start byte. These are serialized after the base content without any data-flag check, so they go
 * into every write and read. The nested Descriptor hides the two inherited currency id members and
 * defers every other member to the base.
 */
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    [DataDescriptorType(typeof(Descriptor))]
    public sealed class TMRateTableElementData : ResourceRateTableElementData
    {
        internal RatePeriodData RatePeriod;
        internal double? Fee;
        internal byte FiscalYearStart;

        internal TMRateTableElementData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // RatePeriod writes itself inline. ReadContent must restore the period, fee and
            // fiscal-year start in this same order.
            this.RatePeriod.WriteContent(writer);
            writer.Write(this.Fee);
            writer.Write(this.FiscalYearStart);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            this.RatePeriod.ReadContent(reader);
            reader.Read(out this.Fee);
            reader.Read(out this.FiscalYearStart);
        }

        internal sealed class Descriptor : DataDescriptor
        {
            private static readonly MemberInfo RateCurrencyIdMember = VALNOTEC.Core.Linq.Member<TMRateTableElementData, EntityId?>(data => data.RateCurrencyId);
            private static readonly MemberInfo DefaultCurrencyIdMember = VALNOTEC.Core.Linq.Member<TMRateTableElementData, EntityId?>(data => data.DefaultCurrencyId);

            /// <summary>
            /// Returns false for RateCurrencyId and DefaultCurrencyId, which are compared with the
            /// members captured once in the static fields.
            /// </summary>
            protected override bool IsSupportedCore(MemberInfo member)
            {
                if (member == RateCurrencyIdMember || member == DefaultCurrencyIdMember)
                    return false;
                else
                    return base.IsSupportedCore(member);
            }
        }
    }
}
