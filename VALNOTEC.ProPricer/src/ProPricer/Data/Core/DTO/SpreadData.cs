/*
 * Describes how an amount is spread over time: the method, the spread period, an optional curve,
 * amount and precision, plus per-period values and fiscal-year factors. It takes the flag set as a
 * parameter rather than holding one, and it gates its three sections separately by SpreadInfo,
 * Distribution and FYFactors. Within SpreadInfo, which fields are present depends on Method, so
 * Method is always serialized first.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    [DataContainer]
    [DataFlags(CoreDataFlags.SpreadInfo)]
    internal struct SpreadData
    {
        [DataColumnName("SpreadMethod")]
        internal SpreadMethod Method;
        internal EntityId? CurveId;
        /// <summary>
        /// SpreadPeriod is serialized by its own methods right after Method, whatever the method
        /// is.
        /// </summary>
        internal PeriodData SpreadPeriod;
        [DataColumnName("SpreadAmount")]
        internal Double? Amount;
        [DataColumnName("SpreadPrecision")]
        internal Byte? Precision;

        [DataFlags(CoreDataFlags.Distribution)]
        internal DataContainer<Period> Periods;
        [DataFlags(CoreDataFlags.FYFactors)]
        internal DataContainer<FiscalYearFactor> FiscalYearFactors;

        internal void WriteContent(DataUnitWriter writer, DataFlagSet flags)
        {
            if (flags[CoreDataFlags.SpreadInfo])
            {
                DataUnitSerializer.Write(writer, this.Method);
                this.SpreadPeriod.WriteContent(writer);

                // Discrete methods write no curve, amount or precision. Load methods write amount
                // and precision but no curve. Example: when IsDiscrete is false and IsLoad is
                // true, the section holds Method, the period, Amount and Precision, in that order.
                if (!this.Method.IsDiscrete())
                {
                    if (!this.Method.IsLoad())
                        writer.Write(this.CurveId);

                    writer.Write(this.Amount);
                    writer.Write(this.Precision);
                }
            }

            // Distribution and FYFactors are independent of SpreadInfo and of each other, so
            // either list can be sent alone.
            if (flags[CoreDataFlags.Distribution])
                writer.Write(this.Periods);

            if (flags[CoreDataFlags.FYFactors])
                writer.Write(this.FiscalYearFactors);
        }

        internal void ReadContent(DataUnitReader reader, DataFlagSet flags)
        {
            if (flags[CoreDataFlags.SpreadInfo])
            {
                // Method is read first because the branches below depend on it. Fields those
                // branches skip keep their previous values.
                DataUnitSerializer.Read(reader, out this.Method);
                this.SpreadPeriod.ReadContent(reader);

                if (!this.Method.IsDiscrete())
                {
                    if (!this.Method.IsLoad())
                        reader.Read(out this.CurveId);

                    reader.Read(out this.Amount);
                    reader.Read(out this.Precision);
                }
            }

            if (flags[CoreDataFlags.Distribution])
                reader.Read(out this.Periods);

            if (flags[CoreDataFlags.FYFactors])
                reader.Read(out this.FiscalYearFactors);
        }

        /// <summary>
        /// One entry of the distribution: an amount at a date. IsActual defaults to false when the
        /// constructor leaves it out. The fields are serialized in declaration order.
        /// </summary>
        [Serializable]
        internal struct Period : IDataUnit
        {
            [DataColumnName("Period")]
            internal DateTime Date;
            internal Double Amount;
            internal Boolean IsActual;

            internal Period(DateTime date, Double amount, Boolean isActual = false)
            {
                this.Date = date;
                this.Amount = amount;
                this.IsActual = isActual;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.Date);
                writer.Write(this.Amount);
                writer.Write(this.IsActual);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.Date);
                reader.Read(out this.Amount);
                reader.Read(out this.IsActual);
            }
        }

        /// <summary>
        /// A factor for one fiscal year, kept as a 16-bit year in the column named Period and the
        /// value in the column named Factor.
        /// </summary>
        [Serializable]
        internal struct FiscalYearFactor : IDataUnit
        {
            [DataColumnName("Period")]
            internal Int16 Year;
            [DataColumnName("Factor")]
            internal Double Value;

            internal FiscalYearFactor(Int16 year, Double value)
            {
                this.Year = year;
                this.Value = value;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.Year);
                writer.Write(this.Value);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.Year);
                reader.Read(out this.Value);
            }
        }
    }
}
