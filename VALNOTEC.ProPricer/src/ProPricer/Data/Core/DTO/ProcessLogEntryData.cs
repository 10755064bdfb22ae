/*
 * Records one run of a process: when it ran, which process, who ran it, the hours, direct cost and
 * price before and after, the currency and comments. All thirteen fields follow the base content
 * with no flag gating, and ReadContent takes them in the identical order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ProcessLogEntryData : CoreEntityData
    {
        internal DateTime Time;
        internal ProposalProcess Process;
        /// <summary>
        /// The user id is optional, while the name and description are kept as plain strings beside
        /// it.
        /// </summary>
        internal EntityId? UserId;
        internal string UserName;
        internal string UserDescription;
        /// <summary>
        /// Old and new values are stored side by side and nothing here computes a difference. A
        /// change from 8 to 10 hours is kept as the pair 8 and 10.
        /// </summary>
        internal double OldHours;
        internal double OldDirectCost;
        internal double OldPrice;
        internal double NewHours;
        internal double NewDirectCost;
        internal double NewPrice;
        internal EntityId CurrencyId;
        internal string Comments;

        internal ProcessLogEntryData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            writer.Write(Time);
            DataUnitSerializer.Write(writer, Process);
            writer.Write(UserId);
            writer.Write(UserName);
            writer.Write(UserDescription);
            writer.Write(OldHours);
            writer.Write(OldDirectCost);
            writer.Write(OldPrice);
            writer.Write(NewHours);
            writer.Write(NewDirectCost);
            writer.Write(NewPrice);
            writer.Write(CurrencyId);
            writer.Write(Comments);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            reader.Read(out Time);
            DataUnitSerializer.Read(reader, out Process);
            reader.Read(out UserId);
            reader.Read(out UserName);
            reader.Read(out UserDescription);
            reader.Read(out OldHours);
            reader.Read(out OldDirectCost);
            reader.Read(out OldPrice);
            reader.Read(out NewHours);
            reader.Read(out NewDirectCost);
            reader.Read(out NewPrice);
            reader.Read(out CurrencyId);
            reader.Read(out Comments);
        }
    }
}
