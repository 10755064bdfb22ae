/*
 * Defines four entities (accounting calendars, curves, destinations and indirect pools) that each
 * belong to a per-proposal library. Each one holds that library's id next to a matching navigation
 * property. All four share the same core shape: a Guid Id, Name, Description and a Conflicted
 * flag. Around that core, navigation properties tie them to rate table elements, aliases,
 * estimates and trips declared elsewhere in this data model. The classes are plain settable
 * property bags with no logic of their own.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class AccountingCalendarData
    {
        public Guid Id { get; set; }
        public Guid AccountingCalendarLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Conflicted { get; set; }
        /// <summary>
        /// Kept as a raw byte array; nothing in this class interprets its layout, so every reader
        /// and writer elsewhere has to agree on the encoding.
        /// </summary>
        public byte[] AccountingHours { get; set; }

        public AccountingCalendarLibraryData AccountingCalendarLibrary { get; set; }
        public ICollection<ResourceAliasData> Aliases { get; set; }
        public ICollection<DirectRateTableElementData> DirectRateTableElements { get; set; }
        /// <summary>
        /// Single back-reference from ProposalGeneralInfoData, whose optional AccountingCalendarId
        /// and AccountingCalendarData point at a calendar; it is an object here, not a collection.
        /// </summary>
        public ProposalGeneralInfoData ProposalGeneralInfoData { get; set; }
    }

    public class CurveData
    {
        public Guid Id { get; set; }
        public Guid CurveLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Type is a byte, so it holds 0 to 255; its meaning is not defined in this class.
        /// </summary>
        public byte Type { get; set; }
        public bool Conflicted { get; set; }
        /// <summary>
        /// Weights are stored as one string rather than numbers; parsing them is left to the code
        /// that reads the curve.
        /// </summary>
        public string WeightValues { get; set; }

        public CurveLibraryData CurveLibrary { get; set; }
        public ICollection<ResourceEstimateData> ResourceEstimates { get; set; }
        public ICollection<TravelEstimateData> TravelEstimates { get; set; }
    }

    public class DestinationData
    {
        public Guid Id { get; set; }
        public Guid DestinationLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Conflicted { get; set; }

        public DestinationLibraryData DestinationLibrary { get; set; }
        /// <summary>
        /// A destination holds one TravelRateTableElementData reference, while its element expenses
        /// and trips are collections.
        /// </summary>
        public TravelRateTableElementData TravelElement { get; set; }
        public ICollection<TravelRateTableElementExpenseData> TravelElementExpenses { get; set; }
        public ICollection<TravelData> Trips { get; set; }
    }

    public class IndirectPoolData
    {
        public Guid Id { get; set; }
        public Guid IndirectPoolLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Conflicted { get; set; }

        public IndirectPoolLibraryData IndirectPoolLibrary { get; set; }
        /// <summary>
        /// Single reference to an indirect rate table element, while direct rate elements, aliases,
        /// trips and trip expenses that use the pool are collections.
        /// </summary>
        public IndirectRateTableElementData IndirectRateTableElement { get; set; }
        public ICollection<DirectRateTableElementData> DirectRateTableElements { get; set; }
        public ICollection<ResourceAliasData> Aliases { get; set; }
        public ICollection<TravelData> Trips { get; set; }
        public ICollection<TravelExpenseData> TripExpenses { get; set; }
    }
}
