/*
 * Describes a named alias of a resource within one breakdown structure. It has a byte Type and
 * optional links to an indirect pool, a rate band and an accounting calendar. It also collects the
 * resource field values, local custom field values, estimates and locks that refer to it.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ResourceAliasData
    {
        public Guid Id { get; set; }
        public Guid ProposalBreakdownStructureId { get; set; }
        public string Name { get; set; }
        public byte Type { get; set; }
        public Guid ResourceId { get; set; }
        /// <summary>
        /// These three ids are nullable, so each of these links is optional, while ResourceId is a
        /// plain Guid that is always present.
        /// </summary>
        public Guid? IndirectPoolId { get; set; }
        public Guid? RateBandId { get; set; }
        public Guid? AccountingCalendarId { get; set; }
        /// <summary>
        /// Unlike the string timestamps on comments and events, this one is a DateTime.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public ICollection<AliasResourceFieldInfoData> ResourceFields { get; set; }
        public ICollection<AliasLocalResourceCustomFieldInfoData> LocalResourceCustomFields { get; set; }
        public ICollection<ResourceEstimateData> ResourceEstimates { get; set; }
        public ICollection<ResourceAliasLockObjectData> Locks { get; set; }
        public ProposalBreakdownStructureData ProposalBreakdownStructure { get; set; }
        public ResourceData Resource { get; set; }
        public IndirectPoolData IndirectPool { get; set; }
        public RateBandData RateBand { get; set; }
        public AccountingCalendarData AccountingCalendar { get; set; }
    }
}
