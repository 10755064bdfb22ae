/*
 * Moves a travel assignment and its expense lines through the DataUnit stream. The base content
 * comes first, then the trip fields under Master, then assignment info and spread with the owner's
 * flags, and finally the expense list under Detail. Each expense writes its quantities and rates
 * and then its own assignment info with all flags, so expense rows always carry complete
 * assignment info.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TravelAssignmentData : StandardEntityData
    {
        internal EntityId? TravelId;
        /// <summary>
        /// DestName and DestDescr are stored under the TripName and TripDesc columns.
        /// </summary>
        [DataColumnName("TripName")]
        internal string DestName;
        [DataColumnName("TripDesc")]
        internal string DestDescr;
        internal SpreadData Spread;
        internal short People;
        internal double Days;
        internal ResourceAssignmentInfoData ResourceAssignmentInfo;
        internal string Comments;
        /// <summary>
        /// Expenses are marked as Detail data and, at the end of both methods, are written or read
        /// only when Detail is set.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<Expense> Expenses;

        internal TravelAssignmentData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Without Master these six fields are skipped both ways and keep their defaults on
            // read.
            if(this.GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(this.TravelId);
                writer.Write(this.DestName);
                writer.Write(this.DestDescr);
                writer.Write(this.Comments);
                writer.Write(this.People);
                writer.Write(this.Days);
            }

            
            // Assignment info and spread are always present in the stream; only their internal
            // contents depend on the flags passed.
            this.ResourceAssignmentInfo.WriteContent(writer, this.DataFlags);
            this.Spread.WriteContent(writer, this.dataFlags);

            // The expense list comes last, so a stream without Detail simply ends after the
            // spread.
            if(this.GetDataFlags(CoreDataFlags.Detail))
            {
                writer.Write(this.Expenses);
            }            
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if(this.GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out this.TravelId);
                reader.Read(out this.DestName);
                reader.Read(out this.DestDescr);
                reader.Read(out this.Comments);
                reader.Read(out this.People);
                reader.Read(out this.Days);
            }
            
            this.ResourceAssignmentInfo.ReadContent(reader, this.DataFlags);
            this.Spread.ReadContent(reader, this.dataFlags);

            if(this.GetDataFlags(CoreDataFlags.Detail))
            {
                reader.Read(out this.Expenses);
            }            
        }

        /// <summary>
        /// One expense on a trip: up to three quantity and rate pairs, each with a default rate, a
        /// protected marker and its own assignment info.
        /// </summary>
        [Serializable]
        public struct Expense : IDataUnit
        {
            internal EntityId ExpenseId;
            internal double? Quantity;
            internal double? Rate;
            internal double? DefaultRate;
            internal double? Quantity2;
            internal double? Rate2;
            internal double? DefaultRate2;
            internal double? Quantity3;
            internal double? Rate3;
            internal double? DefaultRate3;
            /// <summary>
            /// Protected is stored under the Actual column.
            /// </summary>
            [DataColumnName("Actual")]
            internal bool Protected;
            internal ResourceAssignmentInfoData ResourceAssignmentInfo;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.ExpenseId);
                writer.Write(this.Quantity);
                writer.Write(this.Rate);
                writer.Write(this.DefaultRate);
                writer.Write(this.Quantity2);
                writer.Write(this.Rate2);
                writer.Write(this.DefaultRate2);
                writer.Write(this.Quantity3);
                writer.Write(this.Rate3);
                writer.Write(this.DefaultRate3);
                writer.Write(this.Protected);
                // Passing All here makes every expense write its full assignment info, independent
                // of the owning assignment's flags.
                this.ResourceAssignmentInfo.WriteContent(writer, CoreDataFlags.All);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ExpenseId);
                reader.Read(out this.Quantity);
                reader.Read(out this.Rate);
                reader.Read(out this.DefaultRate);
                reader.Read(out this.Quantity2);
                reader.Read(out this.Rate2);
                reader.Read(out this.DefaultRate2);
                reader.Read(out this.Quantity3);
                reader.Read(out this.Rate3);
                reader.Read(out this.DefaultRate3);
                reader.Read(out this.Protected);
                this.ResourceAssignmentInfo.ReadContent(reader, CoreDataFlags.All);
            }
        }
    }
}
