/*
 * Serializes a custom rate assignment for a rate band. When the Master flag is set it writes the
 * override flags and the band id. It writes a description only if the Description bit is set in
 * those flags. It then passes the same data flags to the nested Rates object, which chooses which
 * of its own parts to write. The reader follows this order, reading the flags before the band id
 * so it knows whether a description follows.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// Captures all information necessary to assign 
    /// a custom rate to a <see cref="StandardRateDefinitionData"/>.
    /// 
    /// Transferability: Master/Detail.
    /// Detail Objects: None.
    /// </summary>
    [Serializable]
    public sealed class BandRateOverrideData : CoreEntityData
    {
        internal EntityId RateBandId; 
        internal BandRateOverrideFlags OverrideFlags;
        internal string Description;

        /// <summary>
        /// Could be null, if not an overwrite.
        /// </summary>
        internal StandardRateDefinitionOverrideData Rates;


        internal BandRateOverrideData() { }


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                DataUnitSerializer.Write(writer, this.OverrideFlags);

                writer.Write(this.RateBandId);

                // With the Description bit clear nothing is written here, and on read Description
                // is not read and keeps whatever value it had.
                if ((this.OverrideFlags & BandRateOverrideFlags.Description) != 0)
                {
                    writer.Write(this.Description);
                }
            }

            // Runs whether or not Master is set, so Rates content follows the master block, or
            // follows the base content directly when Master is clear.
            this.Rates.WriteContent(writer, this.DataFlags);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                // Must come first in the master block, because the Description test below depends
                // on the flags read here.
                DataUnitSerializer.Read(reader, out this.OverrideFlags);

                reader.Read(out this.RateBandId);

                if ((this.OverrideFlags & BandRateOverrideFlags.Description) != 0)
                {
                    reader.Read(out this.Description);
                }
            }

            this.Rates.ReadContent(reader, this.DataFlags);

        }
    }
}
