/*
 * Holds a library's currency id and whether material multi-currency is enabled. Both are written
 * and read after the base entity data with no flag checks, so they are present in every serialized
 * form, in the same order on both sides.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class LibraryData : CoreEntityData
    {
        #region Init

        internal LibraryData()
        {
        }

        #endregion

        internal EntityId CurrencyId;
        [DataColumnName("MaterialMultiCurrency")]
        internal Boolean EnableMaterialMultiCurrency;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            writer.Write(this.CurrencyId);
            writer.Write(this.EnableMaterialMultiCurrency);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out this.CurrencyId);
            reader.Read(out this.EnableMaterialMultiCurrency);
        }
    }
}
