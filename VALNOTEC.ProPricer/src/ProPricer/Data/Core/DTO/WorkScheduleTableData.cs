/*
 * Streams work schedule tables and their elements. A table writes its algorithm id, folder and
 * name after the base content, only under the Master flag. An element writes its schedule id under
 * Master, then rate modifiers, yearly figures and monthly hours under Detail, Detail1 and Detail2
 * in that order, each gated by the flag its attribute names. The reader checks the same flags in
 * the same sequence, and each nested struct streams its fields in declaration order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class WorkScheduleTableData : StandardEntityData, IAccessTagTargetData
    {
        internal EntityId AlgorithmId;
        internal EntityId? FolderId;
        internal string OriginalName;

        internal AccessTagDataContainer AccessTags;
        /// <summary>
        /// Returns a reference to the field itself, so the interface can update the container in
        /// place. The tags are not part of the stream below.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal WorkScheduleTableData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // AlgorithmId is non-nullable and always written with the group, while the folder may
            // be null.
            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(AlgorithmId);
                writer.Write(FolderId);
                writer.Write(OriginalName);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out AlgorithmId);
                reader.Read(out FolderId);
                reader.Read(out OriginalName);
            }
        }
    }

    [Serializable]
    public sealed class WorkScheduleTableElementData : CoreEntityData
    {
        internal EntityId WorkScheduleId;
        [DataFlags(CoreDataFlags.Detail)] internal DataContainer<RateModifier> RateModifiers;
        [DataFlags(CoreDataFlags.Detail1)] internal DataContainer<AnnualInfo> Years;
        [DataFlags(CoreDataFlags.Detail2)] internal DataContainer<MonthInfo> Months;

        internal WorkScheduleTableElementData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // This element tests flags through GetDataFlags, while the table above uses the
            // indexer. Keep ReadContent on the same checks so a missing group is skipped on both
            // sides.
            if (GetDataFlags(CoreDataFlags.Master))
                writer.Write(WorkScheduleId);

            if (GetDataFlags(CoreDataFlags.Detail))
                writer.Write(RateModifiers);

            if (GetDataFlags(CoreDataFlags.Detail1))
                writer.Write(Years);

            if (GetDataFlags(CoreDataFlags.Detail2))
                writer.Write(Months);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
                reader.Read(out WorkScheduleId);

            if (GetDataFlags(CoreDataFlags.Detail))
                reader.Read(out RateModifiers);

            if (GetDataFlags(CoreDataFlags.Detail1))
                reader.Read(out Years);

            if (GetDataFlags(CoreDataFlags.Detail2))
                reader.Read(out Months);
        }

        [Serializable]
        public struct RateModifier : IDataUnit
        {
            /// <summary>
            /// A short, so algorithm element positions range from -32768 to 32767.
            /// </summary>
            internal short AlgorithmElementPosition;
            internal RateModifierAction Action;
            internal double Value;
            /// <summary>
            /// Nullable, so a modifier need not name a currency.
            /// </summary>
            internal EntityId? CurrencyId;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(AlgorithmElementPosition);
                DataUnitSerializer.Write(writer, Action);
                writer.Write(Value);
                writer.Write(CurrencyId);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out AlgorithmElementPosition);
                DataUnitSerializer.Read(reader, out Action);
                reader.Read(out Value);
                reader.Read(out CurrencyId);
            }
        }

        [Serializable]
        public struct AnnualInfo : IDataUnit
        {
            /// <summary>
            /// A full DateTime holds the year, and the struct does not check which day or month it
            /// carries.
            /// </summary>
            internal DateTime Year;

            /// <summary>
            /// Each hours figure is nullable, so an unknown value is kept apart from zero.
            /// TotalHours is stored as given and is not computed from the other three, so 80, 40
            /// and 8 may sit beside any total.
            /// </summary>
            internal double? HolidayHours;
            internal double? PtoHours;
            internal double? OtherHours;
            internal double? TotalHours;

            internal AnnualInfo(DateTime year, double? holidayHours, double? ptoHours, double? otherHours, double? totalHours)
            {
                Year = year;
                HolidayHours = holidayHours;
                PtoHours = ptoHours;
                OtherHours = otherHours;
                TotalHours = totalHours;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(Year);

                writer.Write(HolidayHours);
                writer.Write(PtoHours);
                writer.Write(OtherHours);
                writer.Write(TotalHours);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out Year);

                reader.Read(out HolidayHours);
                reader.Read(out PtoHours);
                reader.Read(out OtherHours);
                reader.Read(out TotalHours);
            }
        }

        [Serializable]
        internal struct MonthInfo : IDataUnit
        {
            /// <summary>
            /// The attribute pairs the date with the name Period, and one entry holds the hours for
            /// that date.
            /// </summary>
            [DataColumnName("Period")] internal DateTime Date;
            internal double Hours;

            internal MonthInfo(DateTime date, double hours)
            {
                Date = date;
                Hours = hours;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(Date);
                writer.Write(Hours);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out Date);
                reader.Read(out Hours);
            }
        }
    }
}
