/*
 * Declares the eight per-proposal library containers and the rate band entity. Every library class
 * has the same three scalars: Id, ProposalId and a nullable LastSync. Each also has a Proposal
 * reference and a collection of the items it holds. ProposalData in turn exposes a single
 * reference to each library type, not a collection. Items point back to their library through a
 * library id and a navigation property.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class AccountingCalendarLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        /// <summary>
        /// Nullable, so a library can exist with no sync time recorded. DirectRateTableData and
        /// TravelRateTableData use a non-nullable DateTime for the same name.
        /// </summary>
        public DateTime? LastSync { get; set; }

        /// <summary>
        /// Navigation partner of ProposalId; ProposalData holds the matching single reference, for
        /// example CurveLibrary or ResourceLibrary.
        /// </summary>
        public ProposalData Proposal { get; set; }
        public ICollection<AccountingCalendarData> AccountingCalendars { get; set; }
    }

    public class CurveLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<CurveData> Curves { get; set; }
    }

    public class DestinationLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<DestinationData> Destinations { get; set; }
    }

    public class IndirectPoolLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<IndirectPoolData> IndirectPools { get; set; }
    }

    public class RateBandLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<RateBandData> RateBands { get; set; }
    }

    public class ResourceFieldLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<ResourceFieldData> ResourceFields { get; set; }
    }

    public class ResourceLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<ResourceData> Resources { get; set; }
    }

    public class TravelExpenseDefinitionLibraryData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public DateTime? LastSync { get; set; }

        public ProposalData Proposal { get; set; }
        public ICollection<TravelExpenseDefinitionData> TravelExpenseDefinitions { get; set; }
    }

    /// <summary>
    /// Rate band entity kept beside the libraries. Its Id is what
    /// RateBandTableElementData.RateBandId and the optional DirectRateTableElementData.RateBandId
    /// refer to.
    /// </summary>
    public class RateBandData
    {
        public Guid Id { get; set; }
        public Guid RateBandLibraryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// InputType is free text here; ResourceData has a property of the same name, also a
        /// string.
        /// </summary>
        public string InputType { get; set; }
        public bool Conflicted { get; set; }

        public RateBandLibraryData RateBandLibrary { get; set; }
        /// <summary>
        /// One rate band table element per band through this reference, while direct rate elements,
        /// aliases, trips and trip expenses that use the band are collections.
        /// </summary>
        public RateBandTableElementData RateBandTableElement { get; set; }
        public ICollection<DirectRateTableElementData> DirectRateTableElements { get; set; }
        public ICollection<ResourceAliasData> Aliases { get; set; }
        public ICollection<TravelData> Trips { get; set; }
        public ICollection<TravelExpenseData> TripExpenses { get; set; }
    }
}
