/*
 * Holds the data of rate tables, their elements, curves and material library entries, and moves it
 * to and from a DataUnitWriter and DataUnitReader. Most classes override WriteContent and
 * ReadContent, call the base first and then handle their own fields, usually behind data flags
 * such as Master, Detail, Detail1, Detail2, ResourceFields and CustomFields. A reader must
 * therefore see the same flags, the same types and the same field order as the writer, or every
 * later value is misread. Embedded structs such as RatePeriodData, StandardRateDefinitionData and
 * CompositeRateDefinitionData are serialized by their owners, which pass the active flags in.
 * Descriptor classes decide which members count as supported by comparing MemberInfo references
 * captured once in static fields.
 */
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    #region BaseClasses

    /// <summary>
    ///     Represents the base data of a rate table.
    /// </summary>
    [Serializable]
    public abstract class RateTableData : StandardEntityData, IAccessTagTargetData
    {
        /// <summary>
        /// ExchangeRateTableData declares a constant with the same name set to Undefined, which
        /// hides this one for code that names it through that type. The Timescale field below is
        /// set from a literal, not from this constant.
        /// </summary>
        internal const TimeUnit DefaultTimescale = TimeUnit.Month;

        /// <summary>
        /// Nullable, and serialized only when the Master flag is set.
        /// </summary>
        internal EntityId? FolderId;
        /// <summary>
        /// Not serialized by this class. The explicit interface property at the end of the class
        /// hands it out by reference.
        /// </summary>
        internal AccessTagDataContainer AccessTags;

        /// <summary>
        /// The attribute concerns column mapping only; WriteContent still writes Timescale whenever
        /// Master is set.
        /// </summary>
        [DataColumn(false)]
        internal TimeUnit Timescale = TimeUnit.Month;

        /// <summary>
        /// Internal, so only types in this assembly can derive from the class.
        /// </summary>
        internal RateTableData()
        {
        }

        /// <summary>
        /// Writes the base content, then FolderId and Timescale under Master. ReadContent below
        /// must read in exactly this order.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // When Master is off nothing extra is written, and on reading FolderId and Timescale
            // keep whatever values they already had.
            if (GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(FolderId);
                DataUnitSerializer.Write(writer, Timescale);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out FolderId);
                // Read through DataUnitSerializer to match the DataUnitSerializer.Write call used
                // for the enum.
                DataUnitSerializer.Read(reader, out Timescale);
            }
        }

        /// <summary>
        /// Returns a reference to the field, so a caller using the interface can replace the
        /// container in place rather than changing a copy.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;
    }

    /// <summary>
    /// ExchangeRateTableData names this type in its DataDescriptorType attribute, which makes
    /// Timescale a supported member for it.
    /// </summary>
    internal class RateTableWithTimescaleDataDescriptor : DataDescriptor
    {
        /// <summary>
        /// The expression is evaluated once to obtain the MemberInfo of RateTableData.Timescale,
        /// and IsSupportedCore compares against it by reference.
        /// </summary>
        internal static readonly MemberInfo TimescaleMember = VALNOTEC.Core.Linq.Member<RateTableData, TimeUnit>(data => data.Timescale);

        /// <summary>
        /// Reports Timescale as supported and leaves every other member to the base descriptor.
        /// </summary>
        protected override bool IsSupportedCore(MemberInfo member)
        {
            if (member == TimescaleMember)
                return true;

            return base.IsSupportedCore(member);
        }
    }

    /// <summary>
    /// The period is stored as two nullable fields so that an unset value can be persisted as null.
    /// </summary>
    [Serializable]
    [DataContainer]
    public struct RatePeriodData
    {
        [DataColumnName("BaseDate")]
        DateTime? baseDate;

        [DataColumnName("Extend")]
        short? extend;

        /// <summary>
        /// Nullable&lt;T&gt;.Value throws InvalidOperationException when baseDate is unset, so read
        /// this only after it has been assigned.
        /// </summary>
        internal DateTime BaseDate
        {
            get { return baseDate.Value; }
            set { baseDate = value; }
        }
        /// <summary>
        /// Like BaseDate, this getter throws when extend has no value.
        /// </summary>
        internal short Extend
        {
            get { return extend.Value; }
            set { extend = value; }
        }

        /// <summary>
        /// Writes the nullable backing fields rather than the properties, so an unset period
        /// serializes as nulls without throwing.
        /// </summary>
        internal void WriteContent(DataUnitWriter writer)
        {
            writer.Write(baseDate);
            writer.Write(extend);
        }
        internal void ReadContent(DataUnitReader reader)
        {
            reader.Read(out baseDate);
            reader.Read(out extend);
        }
    }

    [Serializable]
    [DataContainer]
    public struct StandardRateDefinitionData
    {
        /// <summary>
        /// Used by Descriptor&lt;TEntity&gt; to recognise DefaultRate.
        /// </summary>
        internal static readonly MemberInfo DefaultRateMember = VALNOTEC.Core.Linq.Member<StandardRateDefinitionData, double?>(data => data.DefaultRate);

        /// <summary>
        /// Written only under Detail1. Escalations are written under Detail2, and DefaultRate under
        /// Master.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail1)]
        internal DataContainer<DiscreteRateData> DiscreteRates;

        [DataFlags(CoreDataFlags.Detail2)]
        internal DataContainer<RateEscalationData> Escalations;

        [DataColumnName("Rate")]
        internal double? DefaultRate;

        /// <summary>
        /// The owner passes its flags in. TEntity selects
        /// StandardRateDefinitionInfo&lt;TEntity&gt;, which decides whether DefaultRate is written
        /// at all. Reading must use the same TEntity and flags. The order is Detail1, then Detail2,
        /// then Master; for example, flags Master|Detail2 write Escalations and then, if supported,
        /// DefaultRate.
        /// </summary>
        internal void WriteContent<TEntity>(DataUnitWriter writer, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.Detail1) != 0)
                writer.Write(DiscreteRates);

            if ((dataFlags & CoreDataFlags.Detail2) != 0)
                writer.Write(Escalations);

            // Both conditions must hold. With Master set but no default-rate support for TEntity,
            // nothing is written here.
            if ((dataFlags & CoreDataFlags.Master) != 0)
                if (StandardRateDefinitionInfo<TEntity>.SupportsDefaultRate())
                    writer.Write(DefaultRate);
        }
        /// <summary>
        /// Mirrors WriteContent step for step. A different TEntity or different flags would shift
        /// every following field.
        /// </summary>
        internal void ReadContent<TEntity>(DataUnitReader reader, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.Detail1) != 0)
                reader.Read(out DiscreteRates);

            if ((dataFlags & CoreDataFlags.Detail2) != 0)
                reader.Read(out Escalations);

            if ((dataFlags & CoreDataFlags.Master) != 0)
                if (StandardRateDefinitionInfo<TEntity>.SupportsDefaultRate())
                    reader.Read(out DefaultRate);
        }

        /// <summary>
        /// Reports DefaultRate as supported only when TEntity supports a default rate, which keeps
        /// the descriptor in line with what WriteContent actually serializes.
        /// </summary>
        internal class Descriptor<TEntity> : DataDescriptor
        {
            protected override bool IsSupportedCore(MemberInfo member)
            {
                if (member == DefaultRateMember)
                    return StandardRateDefinitionInfo<TEntity>.SupportsDefaultRate();

                return base.IsSupportedCore(member);
            }
        }
    }

    [Serializable]
    [DataContainer]
    public struct RateEscalationData : IDataUnit
    {
        /// <summary>
        /// Serialized as the period's base date and extend, then BaseRate, Factor and Step, in that
        /// order.
        /// </summary>
        internal RatePeriodData Period;
        internal double? BaseRate;
        internal double Factor;
        internal short Step;

        /// <summary>
        /// Public because it implements IDataUnit, which lets the struct be held in a
        /// DataContainer.
        /// </summary>
        public void WriteContent(DataUnitWriter writer)
        {
            Period.WriteContent(writer);

            writer.Write(BaseRate);
            writer.Write(Factor);
            writer.Write(Step);
        }
        public void ReadContent(DataUnitReader reader)
        {
            Period.ReadContent(reader);

            reader.Read(out BaseRate);
            reader.Read(out Factor);
            reader.Read(out Step);
        }
    }

    /// <summary>
    /// A single dated rate. The value is nullable and stored in the "Rate" column.
    /// </summary>
    [Serializable]
    [DataContainer]
    struct DiscreteRateData : IDataUnit
    {
        internal DateTime Period;

        [DataColumnName("Rate")]
        internal double? Value;

        internal DiscreteRateData(DateTime period, double? value)
        {
            Period = period;
            Value = value;
        }

        public void WriteContent(DataUnitWriter writer)
        {
            writer.Write(Period);
            writer.Write(Value);
        }
        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out Period);
            reader.Read(out Value);
        }
    }

    /// <summary>
    /// Holds a period together with weighted base elements. The owner chooses which flag controls
    /// the elements.
    /// </summary>
    [Serializable]
    [DataContainer]
    public struct CompositeRateDefinitionData
    {
        internal static MemberInfo BaseElementsMember = VALNOTEC.Core.Linq.Member<CompositeRateDefinitionData, DataContainer<BaseElement>>(data => data.BaseElements);

        internal RatePeriodData Period;

        /// <summary>
        /// The attribute names Detail, but WriteContent and ReadContent gate the elements on the
        /// baseElementsFlag argument.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<BaseElement> BaseElements;

        /// <summary>
        /// Appends without checking for duplicates, so the same item id can appear more than once
        /// with different factors.
        /// </summary>
        internal void AddBaseElement(EntityId itemId, double factor)
        {
            BaseElements.Add(new BaseElement(itemId, factor));
        }

        /// <summary>
        /// The period is written under Master, and the elements under whatever flag the owner
        /// passes. For example, if baseElementsFlag is Detail2 and dataFlags is Master|Detail2,
        /// both are written; with Master alone, only the period is.
        /// </summary>
        internal void WriteContent(DataUnitWriter writer, CoreDataFlags dataFlags, CoreDataFlags baseElementsFlag)
        {
            if ((dataFlags & CoreDataFlags.Master) != 0)
                Period.WriteContent(writer);

            if ((dataFlags & baseElementsFlag) != 0)
                writer.Write(BaseElements);
        }
        /// <summary>
        /// Must be called with the same two flag arguments that were used for writing.
        /// </summary>
        internal void ReadContent(DataUnitReader reader, CoreDataFlags dataFlags, CoreDataFlags baseElementsFlag)
        {
            if ((dataFlags & CoreDataFlags.Master) != 0)
                Period.ReadContent(reader);

            if ((dataFlags & baseElementsFlag) != 0)
                reader.Read(out BaseElements);
        }

        /// <summary>
        /// Implements IDataUnit explicitly, so its content methods are reached only through the
        /// interface, as DataContainer serialization does.
        /// </summary>
        [Serializable]
        public struct BaseElement : IDataUnit
        {
            internal EntityId ItemId;
            internal double Factor;

            internal BaseElement(EntityId itemId, double factor)
            {
                ItemId = itemId;
                Factor = factor;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(ItemId);
                writer.Write(Factor);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out ItemId);
                reader.Read(out Factor);
            }
        }
    }

    /// <summary>
    ///     Represents the base resource rate table data.
    /// </summary>
    [Serializable]
    public abstract class ResourceRateTableData : RateTableData
    {
        /// <summary>
        /// Written and read after the base content with no flag check, so it is present in every
        /// stream of derived tables.
        /// </summary>
        internal string OriginalName;

        internal ResourceRateTableData()
        {
        }

        /// <summary>
        /// The stream is the RateTableData content (FolderId and Timescale under Master) followed
        /// by OriginalName.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            writer.Write(OriginalName);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out OriginalName);
        }
    }

    /// <summary>
    ///     Represents the base data of rate tables which are referenced by other rate tables or elements.
    /// </summary>
    [Serializable]
    public abstract class BaseResourceRateTableData : ResourceRateTableData
    {
        /// <summary>
        /// A non-nullable id, written together with MultiCurrency under Master after OriginalName.
        /// </summary>
        internal EntityId BurdenRateTableId;
        internal bool MultiCurrency;

        internal BaseResourceRateTableData()
        {
        }

        /// <summary>
        /// Full order: base entity content, FolderId, Timescale, OriginalName, then
        /// BurdenRateTableId and MultiCurrency.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(BurdenRateTableId);
                writer.Write(MultiCurrency);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out BurdenRateTableId);
                reader.Read(out MultiCurrency);
            }
        }
    }

    /// <summary>
    ///     Represents the base data of rate tables which are referencing other rate tables.
    /// </summary>
    [Serializable]
    public abstract class DerivedResourceRateTableData : ResourceRateTableData
    {
        /// <summary>
        /// The field name differs from its column, "BaseDirRateTableId".
        /// </summary>
        [DataColumnName("BaseDirRateTableId")]
        internal EntityId BaseRateTableId;

        internal DerivedResourceRateTableData()
        {
        } 

        /// <summary>
        /// Adds BaseRateTableId under Master after the ResourceRateTableData content.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (GetDataFlags(CoreDataFlags.Master))
                writer.Write(BaseRateTableId);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
                reader.Read(out BaseRateTableId);
        }
    }

    /// <summary>
    ///     Represents the base elements data of a resource rate table.
    /// </summary>
    [Serializable]
    public abstract class ResourceRateTableElementData : CoreEntityData
    {
        /// <summary>
        /// The id fields, BTLPosition, RateType, CurrencyId, CalendarId and EffectiveDate are
        /// serialized only under Master.
        /// </summary>
        internal EntityId ResourceId;
        internal EntityId? ResourceClassId;
        internal EntityId? BurdenPoolId;
        internal short BTLPosition;
        internal RateType RateType;

        /// <summary>
        /// Excluded from column mapping. The two properties below expose it under the "CurrencyId"
        /// or "DefaultCurrencyId" column, depending on RateType.
        /// </summary>
        [DataColumn(false)]
        internal EntityId? CurrencyId;

        internal EntityId? CalendarId;
        internal DateTime? EffectiveDate;

        internal ResourceFieldDataContainer DefaultResourceFields;

        /// <summary>
        /// Maps CurrencyId to the "CurrencyId" column only for cost rates. For a cost rate, setting
        /// this property stores the value and DefaultCurrencyId reads null. For any other rate type
        /// the getter returns null and the setter does nothing.
        /// </summary>
        [DataColumn(true)]
        [DataColumnName("CurrencyId")]
        protected EntityId? RateCurrencyId
        {
            get { return (RateType.IsCostRate() ? CurrencyId : null); }
            set { if (RateType.IsCostRate()) CurrencyId = value; }
        }
        /// <summary>
        /// The mirror of RateCurrencyId: it is active only when RateType is not a cost rate, so
        /// exactly one of the two properties carries CurrencyId at any time.
        /// </summary>
        [DataColumn(true)]
        protected EntityId? DefaultCurrencyId
        {
            get { return (RateType.IsCostRate() ? null : CurrencyId); }
            set { if (!RateType.IsCostRate()) CurrencyId = value; }
        }

        internal ResourceRateTableElementData()
        {
        }

        /// <summary>
        /// The Master block writes the raw CurrencyId, whatever the rate type, after RateType.
        /// DefaultResourceFields follow under their own flag.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(ResourceId);
                writer.Write(ResourceClassId);
                writer.Write(BurdenPoolId);
                writer.Write(BTLPosition);
                DataUnitSerializer.Write(writer, RateType);
                writer.Write(CurrencyId);
                writer.Write(CalendarId);
                writer.Write(EffectiveDate);
            }

            // Gated only by ResourceFields, so it can be present without Master.
            if (dataFlags[CoreDataFlags.ResourceFields])
                writer.Write(DefaultResourceFields);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out ResourceId);
                reader.Read(out ResourceClassId);
                reader.Read(out BurdenPoolId);
                reader.Read(out BTLPosition);
                DataUnitSerializer.Read(reader, out RateType);
                reader.Read(out CurrencyId);
                reader.Read(out CalendarId);
                reader.Read(out EffectiveDate);
            }

            if (dataFlags[CoreDataFlags.ResourceFields])
                reader.Read(out DefaultResourceFields);
        }
    }
    #endregion

    #region Curve

    /// <summary>
    ///     Represents a curve.
    /// </summary>
    [Serializable]
    public class CurveData : StandardEntityData
    {
        /// <summary>
        /// WriteContent writes Weights.Length values with no count, while ReadContent always
        /// allocates 12. The stream round-trips only when the array holds exactly 12 weights.
        /// </summary>
        internal double[] Weights;

        /// <summary>
        /// Virtual, so derived curve data can report another curve type. Here it is always User.
        /// </summary>
        internal virtual CurveType Type => CurveType.User;

        internal CurveData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Detail flag only, with no length prefix.
            if (GetDataFlags(CoreDataFlags.Detail))
                for (int i = 0; i < Weights.Length; i++)
                    writer.Write(Weights[i]);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Detail))
            {
                // A new array is allocated on each read, replacing any earlier one.
                Weights = new double[12];

                for (int i = 0; i < Weights.Length; i++)
                    reader.Read(out Weights[i]);
            }
        }
    }
    #endregion

    #region DirectRateTable
    /// <summary>
    ///     Represents direct rate table data.
    /// </summary>
    [Serializable]
    public sealed class DirectRateTableData : BaseResourceRateTableData
    {
        /// <summary>
        /// Nullable, and written under Master after all of the BaseResourceRateTableData content.
        /// </summary>
        internal EntityId? BandRateTableId;

        internal DirectRateTableData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
                writer.Write(BandRateTableId);
                
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
                reader.Read(out BandRateTableId);
        }
    }

    /// <summary>
    ///      Element for resource rate tables.
    /// </summary>
    [Serializable]
    [DataDescriptorType(typeof (StandardRateDefinitionData.Descriptor<Model.DirectRateTableElement>))]
    public sealed class DirectRateTableElementData : ResourceRateTableElementData
    {
        internal EntityId? RateBandId;
        /// <summary>
        /// Serializes itself under its own Detail1, Detail2 and Master checks, so the calls below
        /// are not wrapped in a flag test.
        /// </summary>
        internal StandardRateDefinitionData Rates;

        internal DirectRateTableElementData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (GetDataFlags(CoreDataFlags.Master))
                writer.Write(RateBandId);

            // Model.DirectRateTableElement must match the type argument of the descriptor in this
            // class's attribute, so that the supported DefaultRate and the serialized DefaultRate
            // agree.
            Rates.WriteContent<Model.DirectRateTableElement>(writer, DataFlags);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
                reader.Read(out RateBandId);

            Rates.ReadContent<Model.DirectRateTableElement>(reader, DataFlags);
        }
    }
    #endregion

    #region ExchangeRateTable

    /// <summary>
    ///     Represents exchange rate table data.
    /// </summary>
    [Serializable]
    [DataDescriptorType(typeof(RateTableWithTimescaleDataDescriptor))]
    public sealed class ExchangeRateTableData : RateTableData
    {
        /// <summary>
        /// Hides RateTableData.DefaultTimescale. The inherited Timescale field is still initialized
        /// to Month.
        /// </summary>
        internal const TimeUnit DefaultTimescale = TimeUnit.Undefined;

        internal EntityId BaseCurrencyId;

        /// <summary>
        /// Unlike ResourceRateTableData.OriginalName, this one is serialized only under Master.
        /// </summary>
        internal string OriginalName;

        internal ExchangeRateTableData()
        {
        }

        /// <summary>
        /// Stream: base rate table content, then BaseCurrencyId and OriginalName under Master.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(BaseCurrencyId);

                writer.Write(OriginalName);
            }

           
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out BaseCurrencyId);

                reader.Read(out OriginalName);
            }

           
        }
    }

    /// <summary>
    ///     Element for exchange rate tables.
    /// </summary>
    [Serializable]
    public sealed class ExchangeRateTableElementData : CoreEntityData
    {
        /// <summary>
        /// CurrencyId and the non-nullable DefaultRate (column "Rate") are written under Master,
        /// and the dated Rates under Detail.
        /// </summary>
        internal EntityId CurrencyId;

        [DataColumnName("Rate")]
        internal double DefaultRate;

        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<DiscreteRateData> Rates;

        internal ExchangeRateTableElementData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(CurrencyId);
                writer.Write(DefaultRate);
            }

            if (dataFlags[CoreDataFlags.Detail])
                writer.Write(Rates);
        }

        /// <summary>
        /// Reads in the same order as WriteContent: Master fields first, then Rates.
        /// </summary>
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out CurrencyId);
                reader.Read(out DefaultRate);
            }

            if (dataFlags[CoreDataFlags.Detail])
                reader.Read(out Rates);
        }
    }

    #endregion

    #region FactorRateTable

    /// <summary>
    ///      Represents factor rate table data.
    /// </summary>
    [Serializable]
    public sealed class FactorRateTableData : RateTableData
    {
        /// <summary>
        /// Has no overrides, so its stream is exactly the RateTableData content.
        /// </summary>
        internal FactorRateTableData()
        {
        }
    }

    /// <summary>
    ///     Element for factor rate tables.
    /// </summary>
    [Serializable]
    public sealed class FactorRateTableElementData : CoreEntityData
    {
        internal EntityId FactorId;
        /// <summary>
        /// Has its own timescale with no initializer, separate from any table timescale.
        /// </summary>
        internal TimeUnit Timescale;
        internal DateTime? EffectiveDate;

        /// <summary>
        /// Written under Detail after the Master fields.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<Period> Periods;

        internal FactorRateTableElementData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(FactorId);
                DataUnitSerializer.Write(writer, Timescale);
                writer.Write(EffectiveDate);
            }

            if (GetDataFlags(CoreDataFlags.Detail))
                writer.Write(Periods);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out FactorId);
                DataUnitSerializer.Read(reader, out Timescale);
                reader.Read(out EffectiveDate);
            }

            if (GetDataFlags(CoreDataFlags.Detail))
                reader.Read(out Periods);
        }

        /// <summary>
        /// A single date and rate pair. The date is stored in the "Period" column.
        /// </summary>
        [Serializable]
        internal struct Period : IDataUnit
        {
            [DataColumnName("Period")]
            internal DateTime Date;
            internal double Rate;

            internal Period(DateTime date, double rate)
            {
                Date = date;
                Rate = rate;
            }

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(Date);
                writer.Write(Rate);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out Date);
                reader.Read(out Rate);
            }
        }
    }
    #endregion

    #region MaterialLibrary

    /// <summary>
    ///     Represents material library data.
    /// </summary>
    [Serializable]
    public sealed class MaterialLibraryData : CoreEntityData
    {
        /// <summary>
        /// Written under Master. The field name differs from its column, "EscalationRateTableId".
        /// </summary>
        [DataColumnName("EscalationRateTableId")]
        internal EntityId? EscalationTableId;

        internal MaterialLibraryData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
                writer.Write(EscalationTableId);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
                reader.Read(out EscalationTableId);
        }
    }

    /// <summary>
    ///     Represents the elements of the material library.
    /// </summary>
    [Serializable]
    public sealed class MaterialData : StandardEntityData, IAccessTagTargetData
    {
        /// <summary>
        /// Written before any flag check, because the Master block branches on it. A reader needs
        /// Type first to know whether Override or PartNumber and UnitOfMeasure follow.
        /// </summary>
        [DataFlags(CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.AccessTags | CoreDataFlags.Detail |
                   CoreDataFlags.CustomFields)]
        internal MaterialType Type;

        internal string PartNumber;
        internal string UnitOfMeasure;

        /// <summary>
        /// Serialized only for assemblies. PartNumber and UnitOfMeasure are serialized only for
        /// other material types.
        /// </summary>
        internal bool Override;

        internal EntityId? CurrencyId;
        internal double? UnitCost;
        internal string CostSource;
        internal string Comments;

        internal MakeBuy MakeBuy;
        internal double InventoryQty;

        /// <summary>
        /// Stored in the "MfgYieldPercent" column.
        /// </summary>
        [DataColumnName("MfgYieldPercent")]
        internal double MfgYieldFactor;

        internal double DestructiveEvalQty;
        internal EntityId? EscalationRateId;

        /// <summary>
        /// Serialized with the current flags whatever they are; the struct decides for itself what
        /// to write.
        /// </summary>
        internal ResourceIdentityData Resource;
        internal DataContainer<DataRecord<CustomFieldData>> CustomFields;

        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<AssociatedCost> AssociatedCosts;

        /// <summary>
        /// Not serialized by this class. It is exposed by reference through IAccessTagTargetData.
        /// </summary>
        internal AccessTagDataContainer AccessTags;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        internal MaterialData()
        {
        }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            DataUnitSerializer.Write(writer, Type);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                // For an Assembly the stream carries one bool here. For any other type it carries
                // two strings. The remaining Master fields follow in both cases.
                if (Type == MaterialType.Assembly)
                {
                    writer.Write(Override);
                }
                else
                {
                    writer.Write(PartNumber);
                    writer.Write(UnitOfMeasure);
                }

                writer.Write(CurrencyId);
                writer.Write(UnitCost);
                writer.Write(CostSource);
                writer.Write(Comments);

                DataUnitSerializer.Write(writer, MakeBuy);
                writer.Write(InventoryQty);
                writer.Write(MfgYieldFactor);
                writer.Write(DestructiveEvalQty);
                writer.Write(EscalationRateId);
            }
            
            // Passes DataFlags so the resource identity can apply its own gating.
            Resource.WriteContent(writer, DataFlags);
            
            // CustomFields are written under their flag and AssociatedCosts under Detail.
            // ReadContent follows the same order.
            if (GetDataFlags(CoreDataFlags.CustomFields))
                writer.Write(CustomFields);

            if (GetDataFlags(CoreDataFlags.Detail))
                writer.Write(AssociatedCosts);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            DataUnitSerializer.Read(reader, out Type);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                if (Type == MaterialType.Assembly)
                {
                    reader.Read(out Override);
                }
                else
                {
                    reader.Read(out PartNumber);
                    reader.Read(out UnitOfMeasure);
                }

                reader.Read(out CurrencyId);
                reader.Read(out UnitCost);
                reader.Read(out CostSource);
                reader.Read(out Comments);

                DataUnitSerializer.Read(reader, out MakeBuy);
                reader.Read(out InventoryQty);
                reader.Read(out MfgYieldFactor);
                reader.Read(out DestructiveEvalQty);
                reader.Read(out EscalationRateId);
            }

            Resource.ReadContent(reader, DataFlags);

            if (GetDataFlags(CoreDataFlags.CustomFields))
                reader.Read(out CustomFields);


            if (GetDataFlags(CoreDataFlags.Detail))
                reader.Read(out AssociatedCosts);
        }

        /// <summary>
        /// One extra cost attached to a material, serialized as Name, Resource, Amount, Flags and
        /// LearningCurve in that order.
        /// </summary>
        [Serializable]
        public struct AssociatedCost : IDataUnit
        {
            internal Text Name;
            internal ResourceIdentityData Resource;
            internal double Amount;
            internal MaterialAssociatedCostFlag Flags;
            internal LearningCurveDefinitionData LearningCurve;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(Name);
                // This call passes no flags, unlike the one on the owning MaterialData.
                Resource.WriteContent(writer);
                writer.Write(Amount);
                DataUnitSerializer.Write(writer, Flags);
                LearningCurve.WriteContent(writer);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                DataUnitSerializer.Read(reader, out Name);
                Resource.ReadContent(reader);
                reader.Read(out Amount);
                DataUnitSerializer.Read(reader, out Flags);
                LearningCurve.ReadContent(reader);
            }
        }
    }

    /// <summary>
    ///     Represents material library assembly elements data.
    /// </summary>
    [Serializable]
    public sealed class AssemblyElementData : CoreEntityData
    {
        /// <summary>
        /// Every field is serialized after the base content with no flag check.
        /// </summary>
        internal EntityId MaterialId;
        internal double Quantity;
        internal double? InventoryQty;

        [DataColumnName("MfgYieldPercent")]
        internal double? MfgYieldFactor;

        internal double? DestructiveEvalQty;

        internal AssemblyElementData()
        {
        }

        /// <summary>
        /// Writes the same five fields in fixed order whatever the data flags are.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            writer.Write(MaterialId);
            writer.Write(Quantity);
            writer.Write(InventoryQty);
            writer.Write(MfgYieldFactor);
            writer.Write(DestructiveEvalQty);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out MaterialId);
            reader.Read(out Quantity);
            reader.Read(out InventoryQty);
            reader.Read(out MfgYieldFactor);
            reader.Read(out DestructiveEvalQty);
        }
    }

    #endregion
}
