/*
 * Serializes a custom rate assignment for a factor. The Master block holds the factor id, the
 * override flags and, when the Description bit is set, a description. The Detail block holds the
 * container of period entries. Each block appears only when its flag is set on the entity, and
 * ReadContent must read them in the order they were written.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using RateDataContainer = DataContainer<FactorRateTableElementData.Period>;

    /// <summary>
    /// Captures all information necessary to assign a custom rate to a <see cref="FactorRateDefinitionData"/>.
    /// </summary>
    [Serializable]
    public sealed class FactorRateOverrideData : CoreEntityData
    {
        internal EntityId FactorId;
        internal FactorRateOverrideFlags OverrideFlags;

        internal NText Description;

        [DataFlags(CoreDataFlags.Detail)]
        internal RateDataContainer Periods;

        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                // Here the id comes before the override flags, the reverse of the burden and
                // direct override layouts; the reader follows the same order.
                writer.Write(this.FactorId);
                DataUnitSerializer.Write(writer, this.OverrideFlags);

                if ((this.OverrideFlags & FactorRateOverrideFlags.Description) != 0)
                {
                    writer.Write((String)this.Description);
                }
            }

            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(this.Periods);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.FactorId);
                DataUnitSerializer.Read(reader, out this.OverrideFlags);

                // The flags read just above decide whether a description follows in the stream;
                // with the bit clear, Description is left as it was.
                if ((this.OverrideFlags & FactorRateOverrideFlags.Description) != 0)
                {
                    DataUnitSerializer.Read(reader, out this.Description);
                }
            }

            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out this.Periods);
            }
        }
    }
}
