/*
 * Serializes travel rate tables. CoreTravelRateData fixes the stream layout for its subclasses:
 * base content, the travel id under Master, whatever the subclass writes in WriteContentCore, then
 * escalations under Detail2 and discrete rates under Detail1. Because WriteContent and ReadContent
 * are sealed, a subclass adds fields only through the Core hooks, and each hook pair must read in
 * the same order it writes. TravelRateTableElementData is the concrete table element, adding
 * currency, comments, resource identity and per-expense rates. Escalation and discrete-rate items
 * are keyed by expense and rate type.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using EscalationDataContainer = DataContainer<CoreTravelRateData.RateEscalation>;
    using DiscreteRateDataContainer = DataContainer<CoreTravelRateData.DiscreteRate>;
    using ExpenseDataContainer = DataContainer<TravelRateTableElementData.Expense>;

    [Serializable]
    public abstract class CoreTravelRateData : CoreEntityData
    {
        /// <summary>
        /// Written only under Master; with Master clear it is not read and keeps its prior value.
        /// </summary>
        internal EntityId TravelId;


        /// <summary>
        /// Detail2 and Detail1 are separate flags, so escalations and discrete rates can travel
        /// independently of each other and of the subclass detail.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail2)]
        internal EscalationDataContainer Escalations;
        [DataFlags(CoreDataFlags.Detail1)]
        internal DiscreteRateDataContainer DiscreteRates;

        /// <summary>
        /// Called between the travel id and the escalations. The matching ReadContentCore must read
        /// exactly what this writes, in the same order.
        /// </summary>
        protected abstract void WriteContentCore(DataUnitWriter writer);
        protected abstract void ReadContentCore(DataUnitReader reader);

        /// <summary>
        /// Private protected: only derived classes within this assembly can construct it.
        /// </summary>
        private protected CoreTravelRateData() { }

        /*
         * Content Interface
         */

        protected sealed override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(TravelId);
            }

            // Runs regardless of flags, so the subclass decides which of its parts depend on the
            // data flags.
            this.WriteContentCore(writer);

            if (dataFlags[CoreDataFlags.Detail2])
            {
                writer.Write(Escalations);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                writer.Write(DiscreteRates);
            }
        }

        protected sealed override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out TravelId);
            }

            this.ReadContentCore(reader);

            if (dataFlags[CoreDataFlags.Detail2])
            {
                reader.Read(out Escalations);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                reader.Read(out DiscreteRates);
            }
        }

        /*
         * Item Structures
         */

        [Serializable, DataContainer]
        internal struct RateKey
        {
            /// <summary>
            /// Together with RateType, this identifies which expense and which kind of rate an
            /// escalation or discrete rate applies to.
            /// </summary>
            internal EntityId ExpenseId;
            internal TravelRateType RateType;

            internal RateKey(EntityId expenseId, TravelRateType rateType)
            {
                this.ExpenseId = expenseId;
                this.RateType = rateType;
            }

            /*
             * Content Interface.
             */

            internal void WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.ExpenseId);
                DataUnitSerializer.Write(writer, this.RateType);
            }
            internal void ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ExpenseId);
                DataUnitSerializer.Read(reader, out this.RateType);
            }
        }

        [Serializable]
        internal struct RateEscalation : IDataUnit
        {
            internal RateKey Key;
            internal RateEscalationData Data;

            /*
            * Content Interface.
            */

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                // Key comes before Data, so each record's expense and rate type precede its values
                // in the stream.
                this.Key.WriteContent(writer);
                this.Data.WriteContent(writer);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                this.Key.ReadContent(reader);
                this.Data.ReadContent(reader);
            }
        }
        [Serializable]
        internal struct DiscreteRate : IDataUnit
        {
            internal RateKey Key;
            internal DiscreteRateData Data;

            /*
            * Content Interface.
            */

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                // Same key-then-data layout as RateEscalation; only the type of Data differs.
                this.Key.WriteContent(writer);
                this.Data.WriteContent(writer);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                this.Key.ReadContent(reader);
                this.Data.ReadContent(reader);
            }
        }

    }

    /// <summary>
    /// Table element for a resource's travel rates. Its Core hooks add currency and comments under
    /// Master, the resource identity under the entity's flags, and the expense list under Detail.
    /// </summary>
    [Serializable]
    public sealed class TravelRateTableElementData : CoreTravelRateData
    {
        /// <summary>
        /// Serialized with the entity's data flags, so it picks its own sections from the same
        /// flags as the outer object.
        /// </summary>
        internal ResourceIdentityData Resource;
        internal EntityId? CurrencyId;
        internal string Comments;

        /// <summary>
        /// Gated by Detail, a flag distinct from the Detail1 and Detail2 flags the base class uses
        /// for its containers.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal ExpenseDataContainer Expenses;

        internal TravelRateTableElementData() { }

        /*
        * Content Interface
        */

        protected override void WriteContentCore(DataUnitWriter writer)
        {
            // These Master fields follow the base travel id in the stream, because the base writes
            // the id before calling this hook.
            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(CurrencyId);
                writer.Write(this.Comments);
            }

            Resource.WriteContent(writer, this.DataFlags);

            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(Expenses);
            }
        }

        protected override void ReadContentCore(DataUnitReader reader)
        {
            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out CurrencyId);
                reader.Read(out Comments);
            }

            Resource.ReadContent(reader, this.DataFlags);

            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out Expenses);
            }
        }


        /*
         * Expense item structure
         */

        [Serializable]
        internal struct Expense : IDataUnit
        {
            /// <summary>
            /// Identifies the expense. Resource is declared next but is serialized last, after
            /// CurrencyId.
            /// </summary>
            internal EntityId ExpenseId;
            internal ResourceIdentityData Resource;

            /// <summary>
            /// Primary (first) Rate value
            /// </summary>
            internal double Rate;
            /// <summary>
            /// Second Rate value (optional).
            /// Ignore if null
            /// </summary>
            internal double? Rate2;
            /// <summary>
            /// Third Rate value (optional).
            /// Ignore if null
            /// </summary>
            internal double? Rate3;

            internal EntityId? CurrencyId;


            /// <summary>
            /// Stream layout is ExpenseId, Rate, Rate2, Rate3, CurrencyId, then Resource, and
            /// ReadContent must keep this order.
            /// </summary>
            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.ExpenseId);

                writer.Write(this.Rate);

                writer.Write(this.Rate2);
                writer.Write(this.Rate3);

                writer.Write(this.CurrencyId);

                // Written without data flags, unlike the table element's Resource, which receives
                // the entity's flags.
                Resource.WriteContent(writer);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.ExpenseId);

                reader.Read(out this.Rate);
                reader.Read(out this.Rate2);
                reader.Read(out this.Rate3);

                reader.Read(out CurrencyId);

                Resource.ReadContent(reader);
            }

            /// <summary>
            /// Returns a field-by-field copy of this struct through a boxed MemberwiseClone; fields
            /// of reference type are shared with the original, not duplicated.
            /// </summary>
            internal Expense Clone()
            {
                return (Expense)MemberwiseClone();
            }
        }
    }
}
