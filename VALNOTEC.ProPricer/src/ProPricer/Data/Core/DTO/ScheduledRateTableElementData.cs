/*
 * Holds one scheduled rate table element: a discount, an optional effective date, the rate
 * definition and access tags. Discount and effective date are serialized under Master. Serializing
 * the rate definition is handed to StandardRateDefinitionData together with this object's flag
 * set. AccessTags is not written here.
 */
using System;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    [DataDescriptorType(typeof(StandardRateDefinitionData.Descriptor<ScheduledRateTableElement>))]
    public sealed class ScheduledRateTableElementData : StandardEntityData, IAccessTagTargetData
    {
        #region init

        internal ScheduledRateTableElementData()
        {
        }

        #endregion

        internal Double Discount;
        internal DateTime? EffectiveDate;

        internal StandardRateDefinitionData Rates;

        internal AccessTagDataContainer AccessTags;
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Discount);
                writer.Write(this.EffectiveDate);
            }

            // This is called without a flag check, because flag handling for the rates happens
            // inside the Rates methods, which receive the flags passed here.
            this.Rates.WriteContent<ScheduledRateTableElement>(writer, this.DataFlags);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.Discount);
                reader.Read(out this.EffectiveDate);
            }

            // The rates are read after the Master fields, mirroring the order in WriteContent.
            this.Rates.ReadContent<ScheduledRateTableElement>(reader, this.DataFlags);
        }
    }
}
