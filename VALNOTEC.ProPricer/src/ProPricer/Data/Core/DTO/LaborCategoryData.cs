/*
 * Serializes a labor category. After the base entity content come comments, optional work schedule
 * and resource class ids, and an optional effective date, always in that order and with no flag
 * gating. ReadContent must therefore change in step with WriteContent.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class LaborCategoryData : StandardEntityData
    {
        internal string Comments;
        internal EntityId? WorkScheduleId;
        internal EntityId? ResourceClassId;
        internal DateTime? EffectiveDate;

        internal LaborCategoryData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(Comments);
            writer.Write(WorkScheduleId);
            writer.Write(ResourceClassId);
            writer.Write(EffectiveDate);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out Comments);
            reader.Read(out WorkScheduleId);
            reader.Read(out ResourceClassId);
            reader.Read(out EffectiveDate);
        }
    }
}
