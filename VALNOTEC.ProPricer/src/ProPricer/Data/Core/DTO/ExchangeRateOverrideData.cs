using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using RateDataContainer = DataContainer<DiscreteRateData>;

    /// <summary>
    /// Captures information about a method to modify the current exchange rate for an entity.
    /// If the base-currency is of <see cref="CurrencyData.Type"/> <see cref="CurrencyType.Taxable"/> an
    /// override is not allowed. Taxable currencies do not float against the bases and do not clac into
    /// the exchange rates around them.
    /// </summary>
    [Serializable]
    public sealed class ExchangeRateOverrideData : CoreEntityData
    {
        /// <summary>
        /// In the Master section the currency comes before the default rate.
        /// </summary>
        internal EntityId CurrencyId;

        /// <summary>
        /// Defines the optional, default value.
        /// This property is mutually inclusive with <see cref="Rates"/>.
        /// If null, no override exists.
        /// </summary>
        [DataColumnName("Rate")]
        internal double? DefaultRate;

        /// <summary>
        /// Defines the optional set of overrides per <see cref="PeriodData"/>.
        /// This property is mutually inclusive with <see cref="DefaultRate"/>.
        /// If <see cref="DefaultRate"/> is null, no override exists.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal RateDataContainer Rates;


        internal ExchangeRateOverrideData() { }

        /*
         * Content Interface
         */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.CurrencyId);
                // The nullable default rate is written as it is. Null means no override.
                writer.Write(this.DefaultRate);
            }

            // The per-period rates go only under Detail, after the Master section.
            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(this.Rates);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.CurrencyId);
                reader.Read(out this.DefaultRate);
            }

            // A reader without Detail leaves Rates as it was before the read.
            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out this.Rates);
            }
        }
    }
}
