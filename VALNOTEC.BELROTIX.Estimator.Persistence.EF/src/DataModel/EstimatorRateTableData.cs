/*
 * Models the proposal's rate tables (direct, indirect, rate band and travel) together with their
 * element rows. It also models the default resource field selections attached to those elements.
 * The four table classes carry a Guid Id and a ProposalId. Every other class here has no Id and is
 * instead addressed by the ids of what it joins, such as a resource plus a direct rate table, or a
 * destination plus a travel rate table. A direct rate table names its indirect rate table and
 * optionally a rate band table. Rates are kept as opaque byte arrays, mostly beside nullable
 * DefaultRate doubles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    /// <summary>
    /// Records the chosen value of one resource field for one direct rate element. ResourceId and
    /// DirectRateTableId are the same pair that addresses DirectRateTableElementData, and an
    /// element can hold several of these through its DefaultResourceFields collection.
    /// </summary>
    public class DefaultResourceFieldInfoData
    {
        public Guid ResourceId { get; set; }
        public Guid DirectRateTableId { get; set; }
        public Guid ResourceFieldId { get; set; }
        public Guid ResourceFieldValueId { get; set; }

        public DirectRateTableElementData DirectRateTableElement { get; set; }
        public ResourceFieldData ResourceField { get; set; }
        public ResourceFieldValueData ResourceFieldValue { get; set; }
    }

    /// <summary>
    /// Expense counterpart of the default field records. DestinationId, TravelRateTableId and
    /// TravelExpenseDefinitionId match the three non-optional ids of
    /// TravelRateTableElementExpenseData, which TravelExpenseElement points to.
    /// </summary>
    public class DefaultTravelExpenseResourceFieldInfoData
    {
        public Guid DestinationId { get; set; }
        public Guid TravelRateTableId { get; set; }
        public Guid TravelExpenseDefinitionId { get; set; }
        public Guid ResourceFieldId { get; set; }
        public Guid ResourceFieldValueId { get; set; }

        public ResourceFieldData ResourceField { get; set; }
        public ResourceFieldValueData ResourceFieldValue { get; set; }
        public TravelRateTableElementExpenseData TravelExpenseElement { get; set; }
    }

    /// <summary>
    /// Travel counterpart, tied to a travel rate element by DestinationId and TravelRateTableId.
    /// TravelRateTableElementData also carries a ResourceId, which this class does not have.
    /// </summary>
    public class DefaultTravelResourceFieldInfoData
    {
        public Guid DestinationId { get; set; }
        public Guid TravelRateTableId { get; set; }
        public Guid ResourceFieldId { get; set; }
        public Guid ResourceFieldValueId { get; set; }

        public ResourceFieldData ResourceField { get; set; }
        public ResourceFieldValueData ResourceFieldValue { get; set; }
        public TravelRateTableElementData TravelRateElement { get; set; }
    }

    public class DirectRateTableData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public string Name { get; set; }
        public string Description{ get; set; }
        /// <summary>
        /// Required, so every direct rate table names an indirect rate table. RateBandTableId below
        /// is nullable, so a rate band table is optional.
        /// </summary>
        public Guid IndirectRateTableId { get; set; }
        public Guid? RateBandTableId { get; set; }
        public bool Conflicted { get; set; }
        public DateTime LastSync { get; set; }

        public ICollection<DirectRateTableElementData> Elements { get; set; }
        public ProposalData Proposal { get; set; }
        public IndirectRateTableData IndirectRateTable { get; set; }
        public RateBandTableData RateBandTable { get; set; }
    }

    /// <summary>
    /// One row per resource within a direct rate table, addressed by ResourceId plus
    /// DirectRateTableId. ResourceData holds a single DirectRateTableElement, not a collection.
    /// </summary>
    public class DirectRateTableElementData
    {
        public Guid ResourceId { get; set; }
        public Guid DirectRateTableId { get; set; }
        /// <summary>
        /// The pool, band and calendar links are all optional; when one of these ids is null, its
        /// matching navigation property below has nothing to point at.
        /// </summary>
        public Guid? IndirectPoolId { get; set; }
        public Guid? RateBandId { get; set; }
        public Guid? AccountingCalendarId { get; set; }
        /// <summary>
        /// Nullable so that "no default" can be told apart from a default of 0.
        /// </summary>
        public Double? DefaultRate { get; set; }
        /// <summary>
        /// A 16-bit integer, so the value must fit -32768 to 32767.
        /// </summary>
        public Int16 BTLPosition { get; set; }
        /// <summary>
        /// Opaque bytes; the encoding is decided outside this class, as with Rates on
        /// RateBandTableElementData and TravelRateTableElementExpenseData.
        /// </summary>
        public byte[] Rates { get; set; }

        public ICollection<DefaultResourceFieldInfoData> DefaultResourceFields { get; set; }
        public DirectRateTableData DirectRateTable { get; set; }
        public ResourceData Resource { get; set; }
        public IndirectPoolData IndirectPool { get; set; }
        public RateBandData RateBand { get; set; }
        public AccountingCalendarData AccountingCalendar { get; set; }
    }

    /// <summary>
    /// Holds a Rates blob labelled by IndirectElement for one pool in one indirect rate table. The
    /// two ids match the owning IndirectRateTableElementData, which exposes these rows as its Rates
    /// collection, so one element can carry several.
    /// </summary>
    public class IndirectRateInfoData
    {
        public Guid IndirectPoolId { get; set; }
        public Guid IndirectRateTableId { get; set; }
        public string IndirectElement { get; set; }
        public byte[] Rates { get; set; }

        public IndirectRateTableElementData IndirectRateTableElement { get; set; }
    }

    public class IndirectRateTableData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// AlgorithmData, TotalPriceElementName, Timescale and AssetTable are plain strings.
        /// TravelRateTableData and ProposalData store Timescale as a byte, so values cannot move
        /// between them without conversion.
        /// </summary>
        public string AlgorithmData { get; set; }
        public string TotalPriceElementName { get; set; }
        public string Timescale{ get; set; }
        public string AssetTable { get; set; }
        public bool IsOverride { get; set; }

        public ICollection<IndirectRateTableElementData> Elements { get; set; }
        public ProposalData Proposal { get; set; }
        /// <summary>
        /// Single back-reference for DirectRateTableData.IndirectRateTableId.
        /// </summary>
        public DirectRateTableData DirectRateTable { get; set; }
    }

    /// <summary>
    /// Pairs an indirect pool with an indirect rate table. Unlike the direct and rate band elements
    /// it holds no rate bytes itself; its rates sit in the IndirectRateInfoData rows.
    /// </summary>
    public class IndirectRateTableElementData
    {
        public Guid IndirectPoolId { get; set; }
        public Guid IndirectRateTableId { get; set; }
        
        public ICollection<IndirectRateInfoData> Rates { get; set; }
        public IndirectRateTableData IndirectRateTable { get; set; }
        public IndirectPoolData IndirectPool { get; set; }
    }

    /// <summary>
    /// Optional partner of a direct rate table through DirectRateTableData.RateBandTableId, with a
    /// single DirectRateTable back-reference.
    /// </summary>
    public class RateBandTableData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsOverride { get; set; }

        public ICollection<RateBandTableElementData> Elements { get; set; }
        public ProposalData Proposal { get; set; }
        public DirectRateTableData DirectRateTable { get; set; }
    }

    /// <summary>
    /// Row for one rate band in one rate band table. Like DirectRateTableElementData, it has its
    /// own nullable DefaultRate and Rates bytes; BandType is free text.
    /// </summary>
    public class RateBandTableElementData
    {
        public Guid RateBandId { get; set; }
        public Guid RateBandTableId { get; set; }
        public string BandType { get; set; }
        public Double? DefaultRate { get; set; }
        public byte[] Rates { get; set; }

        public RateBandTableData RateBandTable { get; set; }
        public RateBandData RateBand { get; set; }
    }

    public class TravelRateTableData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool EnableWeeklyRentalCarRate { get; set; }
        public bool EnableWeeklyRentalCarQuantity { get; set; }
        /// <summary>
        /// DaysPerWeek and DaysPerMonth are doubles next to the weekly and monthly rental car
        /// flags; this class does not link them to those flags or limit their range.
        /// </summary>
        public double DaysPerWeek { get; set; }
        public bool EnableMonthlyRentalCarRate { get; set; }
        public bool EnableMonthlyRentalCarQuantity { get; set; }
        public double DaysPerMonth { get; set; }
        public bool Conflicted { get; set; }
        /// <summary>
        /// A byte, unlike IndirectRateTableData.Timescale, which is a string.
        /// </summary>
        public byte Timescale { get; set; }
        public DateTime LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<TravelRateTableElementData> Elements { get; set; }
        public ICollection<TravelRateTableElementExpenseData> ElementExpenses { get; set; }
    }

    /// <summary>
    /// Addressed by DestinationId and TravelRateTableId, with ResourceId as a required value.
    /// Expenses holds the TravelRateTableElementExpenseData rows whose TravelRateTableElement
    /// points back here.
    /// </summary>
    public class TravelRateTableElementData
    {
        public Guid DestinationId { get; set; }
        public Guid TravelRateTableId { get; set; }
        public Guid ResourceId { get; set; }
        public string Comment { get; set; }

        public ICollection<DefaultTravelResourceFieldInfoData> DefaultResourceFields { get; set; }
        public ICollection<TravelRateTableElementExpenseData> Expenses { get; set; }
        public TravelRateTableData TravelRateTable { get; set; }
        public DestinationData Destination { get; set; }
        public ResourceData Resource { get; set; }
    }

    public class TravelRateTableElementExpenseData
    {
        public Guid DestinationId { get; set; }
        public Guid TravelRateTableId { get; set; }
        public Guid TravelExpenseDefinitionId { get; set; }
        /// <summary>
        /// Optional here, although TravelRateTableElementData requires a ResourceId.
        /// </summary>
        public Guid? ResourceId { get; set; }
        /// <summary>
        /// There are three parallel rate slots: DefaultRate with Rates, DefaultRate2 with Rates2,
        /// and DefaultRate3 with Rates3. Each slot has its own non-nullable override flag, while
        /// the default rates themselves may be null.
        /// </summary>
        public Boolean IsDefaultRateOverride { get; set; }
        public Boolean IsDefaultRate2Override { get; set; }
        public Boolean IsDefaultRate3Override { get; set; }
        public Double? DefaultRate { get; set; }
        public byte[] Rates { get; set; }
        public Double? DefaultRate2 { get; set; }
        public byte[] Rates2 { get; set; }
        public Double? DefaultRate3 { get; set; }
        public byte[] Rates3 { get; set; }

        public TravelRateTableElementData TravelRateTableElement { get; set; }
        public TravelRateTableData TravelRateTable { get; set; }
        public DestinationData Destination { get; set; }
        public TravelExpenseDefinitionData TravelExpenseDefinition { get; set; }
        public ResourceData Resource { get; set; }
        public ICollection<DefaultTravelExpenseResourceFieldInfoData> DefaultResourceFields { get; set; }
    }
}
