/*
 * Describes one rate card element by optional references to a resource, labor category, work
 * schedule and burden pool, plus a description and an optional fee. The six fields follow the base
 * content unconditionally. Because the fee is nullable, having no fee is distinct from a fee of
 * zero.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class RateCardElementData : CoreEntityData
    {
        internal EntityId? ResourceId;
        internal EntityId? LaborCategoryId;
        internal EntityId? WorkScheduleId;
        internal EntityId? BurdenPoolId;
        internal string Description;
        internal double? Fee;

        internal RateCardElementData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(ResourceId);
            writer.Write(LaborCategoryId);
            writer.Write(WorkScheduleId);
            writer.Write(BurdenPoolId);
            writer.Write(Description);
            writer.Write(Fee);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out ResourceId);
            reader.Read(out LaborCategoryId);
            reader.Read(out WorkScheduleId);
            reader.Read(out BurdenPoolId);
            reader.Read(out Description);
            reader.Read(out Fee);
        }
    }
}
