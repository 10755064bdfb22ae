/*
 * Adds an optional LaborFee to the inherited rate table data. It is written after the base
 * content, and read back, only when the Master data flag is set.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TMRateTableData : DerivedResourceRateTableData
    {
        /// <summary>
        /// Mapped to the data column named Fee rather than to the field name.
        /// </summary>
        [DataColumnName("Fee")]
        internal double? LaborFee;

        internal TMRateTableData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
                writer.Write(this.LaborFee);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
                reader.Read(out this.LaborFee);
        }
    }
}
