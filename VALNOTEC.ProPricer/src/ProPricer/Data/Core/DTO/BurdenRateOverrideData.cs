/*
 * Serializes a custom burden rate assignment for a burden pool. The Master section carries the
 * override flags, the pool id and an optional description. The Detail section carries the
 * container of rate entries. Each section appears in the stream only when its flag is set on this
 * entity, so reader and writer must run with the same flags. ReadContent reads items in the order
 * WriteContent produced them.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using RateDataContainer = DataContainer<BurdenRateTableElementData.Rate>;

    /// <summary>
    /// Captures all information necessary to assign a custom rate to a <see cref="BurdenRateTableElementData"/>.
    /// </summary>
    [Serializable]
    public sealed class BurdenRateOverrideData : CoreEntityData
    {
        internal EntityId BurdenPoolId;
        internal BurdenRateOverrideFlags OverrideFlags;
        internal NText Description;

        [DataFlags(CoreDataFlags.Detail)]
        internal RateDataContainer Rates;

        internal BurdenRateOverrideData() { }


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.OverrideFlags);

                writer.Write(this.BurdenPoolId);

                if ((this.OverrideFlags & BurdenRateOverrideFlags.Description) != 0)
                {
                    // The description is written in its string form, and the reader restores it
                    // into the NText field through DataUnitSerializer.
                    writer.Write((String)this.Description);
                }
            }

            // Independent of Master: with only Detail set, the stream holds the base content
            // followed directly by the rates container.
            if (this.dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(this.Rates);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.OverrideFlags);

                reader.Read(out this.BurdenPoolId);

                if ((this.OverrideFlags & BurdenRateOverrideFlags.Description) != 0)
                {
                    DataUnitSerializer.Read(reader, out this.Description);
                }
            }

            if (this.dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out this.Rates);
            }
        }
    }
}
