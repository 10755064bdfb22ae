/*
 * Serializes a custom direct rate assignment for a resource. Under Master it writes the override
 * flags, the resource id and, when the Description bit is set, the description as a string. Then,
 * whether or not Master is set, it passes the entity's data flags to the nested Rates object,
 * which writes its own flag-dependent parts. ReadContent reads the override flags first because
 * the description test depends on them.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// Captures all information necessary to assign a custom rate to a <see cref="StandardRateDefinitionData"/>.
    /// 
    /// Transferability: Master/Detail.
    /// Detail Objects: None.
    /// </summary>
    [Serializable]
    public sealed class DirectRateOverrideData : CoreEntityData
    {
        internal DirectRateOverrideFlags OverrideFlags;
        internal EntityId ResourceId;
        internal NText Description;

        /// <summary>
        /// Could be null, if not an overwrite.
        /// </summary>
        internal StandardRateDefinitionOverrideData Rates;


        internal DirectRateOverrideData() { }


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                DataUnitSerializer.Write(writer, this.OverrideFlags);

                writer.Write(this.ResourceId);

                // With the bit clear no description is written, and on read the field is not
                // touched.
                if ((this.OverrideFlags & DirectRateOverrideFlags.Description) != 0)
                {
                    writer.Write((String)this.Description);
                }
            }

            // Rates content follows the master block if there is one, otherwise it follows the
            // base content directly.
            this.Rates.WriteContent(writer, this.DataFlags);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                DataUnitSerializer.Read(reader, out this.OverrideFlags);

                reader.Read(out this.ResourceId);

                if ((this.OverrideFlags & DirectRateOverrideFlags.Description) != 0)
                {
                    DataUnitSerializer.Read(reader, out this.Description);
                }
            }
            
            // Matches the write: reads Rates with the same flags, so both sides must agree on
            // them.
            this.Rates.ReadContent(reader, this.DataFlags);
        }
    }
}
