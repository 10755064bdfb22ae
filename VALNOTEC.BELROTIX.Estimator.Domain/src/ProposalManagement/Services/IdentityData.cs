/*
 * Immutable carrier of everything needed to validate and build a resource identity: the owning
 * proposal, the resource and rate band as id–name pairs, optional pool and calendar ids, and two
 * lists of field id pairs. The validators read it first, and CreateResourceIdentityService then
 * maps it to a ResourceIdentity.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class IdentityData
    {
        public IdentityData(EntityId proposal,
                            KeyValuePair<NullableId, StandardName> resource,
                            NullableId indirectPool,
                            KeyValuePair<NullableId, StandardName> rateBand,
                            IEnumerable<KeyValuePair<EntityId, EntityId>> resourceFields,
                            IEnumerable<KeyValuePair<EntityId, EntityId>> localFields,
                            NullableId accountingCalendar)
        {
            // References are stored as given and the field sequences are not copied, so each
            // reader enumerates the caller's sequence again.
            this.Proposal = proposal;
            this.Resource = resource;
            this.IndirectPool = indirectPool;
            this.RateBand = rateBand;
            this.ResourceFields = resourceFields;
            this.LocalFields = localFields;
            this.AccountingCalendar = accountingCalendar;
        }

        /// <summary>
        /// The alias validator uses this to find the proposal's rate band and resource libraries.
        /// </summary>
        public EntityId Proposal { get; }
        public KeyValuePair<NullableId, StandardName> Resource { get; }
        public NullableId IndirectPool { get; }
        public KeyValuePair<NullableId, StandardName> RateBand { get; }
        public IEnumerable<KeyValuePair<EntityId, EntityId>> ResourceFields {get;}
        public IEnumerable<KeyValuePair<EntityId, EntityId>> LocalFields { get; }
        public NullableId AccountingCalendar { get; }
    }
}
