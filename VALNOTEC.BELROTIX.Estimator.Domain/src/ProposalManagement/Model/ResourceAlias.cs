using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Aggregate root for a named resource identity within a breakdown structure element of a
    /// proposal. It listens to its own identity, so every identity change is recorded on the
    /// alias as a domain event.
    /// </summary>
    public sealed class ResourceAlias : AggregateRoot, IIdentityEventListener
    {
        private EntityId proposal;
        private EntityId proposalBreakdownStructure;

        private StandardName name;
        private ResourceAliasType type;
        private ResourceIdentity identity;
        private DateTime timestamp;

        private ResourceAlias(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure,
            StandardName name, ResourceIdentity identity, ResourceAliasType type)
            : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.proposalBreakdownStructure = proposalBreakdownStructure ?? throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.identity = identity ?? throw new ArgumentNullException(nameof(identity));
            this.type = type;

            this.identity.Register(this);

            timestamp = DateTime.UtcNow;
        }

        public EntityId Proposal => proposal;

        public EntityId ProposalBreakdownStructure => proposalBreakdownStructure;

        public StandardName Name => name;

        public ResourceAliasType Type => type;

        public ResourceIdentity Identity => identity;

        public DateTime Timestamp => timestamp;

        public void Move(EntityId targetPBS)
        {
            if (targetPBS is null) throw new ArgumentNullException(nameof(targetPBS));

            if (proposalBreakdownStructure == targetPBS) return;

            proposalBreakdownStructure = targetPBS;
            RaiseOnChanged();
        }

        public void Rename(StandardName name)
        {
            if (name is null) throw new ArgumentNullException(nameof(name));

            if (this.name == name) return;

            this.name = name;
        }

        /// <summary>
        /// Compares only the identities, not names or elements.
        /// </summary>
        public bool HasEqualIdentity(ResourceAlias other)
        {
            return identity.Equals(other.identity);
        }

        #region Identity assignments

        /// <summary>
        /// Assignments go through the identity, which hands back an updated instance and calls
        /// back the matching On...Changed member.
        /// </summary>
        public void Assign(ResourceInfo resource)
        {
            if (resource is null) throw new ArgumentNullException(nameof(resource));

            identity.UpdateResource(resource, out identity, Id);
        }

        public void AssignIndirectPool(IndirectPoolInfo indirectPool)
        {
            if (indirectPool is null) throw new ArgumentNullException(nameof(indirectPool));

            identity.UpdateIndirectPool(indirectPool, out identity, Id);
        }

        public void AssignRateBand(RateBandInfo rateBand)
        {
            if (rateBand is null) throw new ArgumentNullException(nameof(rateBand));

            identity.UpdateRateBand(rateBand, out identity, Id);
        }

        public void AssignAccountingCalendar(AccountingCalendarInfo accountingCalendar)
        {
            if (accountingCalendar is null) throw new ArgumentNullException(nameof(accountingCalendar));

            identity.UpdateAccountingCalendar(accountingCalendar, out identity);
        }

        public void AssignResourceField(ResourceFieldInfo resourceField)
        {
            if (resourceField is null) throw new ArgumentNullException(nameof(resourceField));

            identity.UpdateResourceField(resourceField, out identity, Id);
        }

        public void RemoveResourceField(EntityId definition)
        {
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            identity.RemoveResourceField(definition, out identity, Id);
        }

        public void AssignLocal(LocalResourceFieldInfo localField)
        {
            if (localField is null) throw new ArgumentNullException(nameof(localField));

            identity.UpdateLocalField(localField, out identity, Id);
        }

        public void RemoveLocalResourceField(EntityId definition)
        {
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            identity.RemoveLocalResourceField(definition, out identity, Id);
        }

        #endregion

        #region IIdentityEventListener members

        /// <summary>
        /// Each handler records the conflict-resolution event first when a conflicted value is
        /// replaced by an unconflicted one, then the plain change event.
        /// </summary>
        public void OnResourceChanged(ResourceInfo value, ResourceInfo previous, EntityId sourceId = null)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedResourceChanged(this, previous));
            }

            Record(new ResourceAliasIdentityResourceChanged(this, previous));
        }

        public void OnIndirectPoolChanged(IndirectPoolInfo value, IndirectPoolInfo previous, EntityId sourceId = null)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedIndirectPoolChanged(this, previous));
            }

            Record(new ResourceAliasIdentityIndirectPoolChanged(this, previous));
        }

        public void OnRateBandChanged(RateBandInfo value, RateBandInfo previous, EntityId sourceId = null)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedRateBandChanged(this, previous));
            }

            Record(new ResourceAliasIdentityRateBandChanged(this, previous));
        }

        public void OnAccountingCalendarChanged(AccountingCalendarInfo value, AccountingCalendarInfo previous)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedAccountingCalendarChanged(this, previous));
            }

            Record(new ResourceAliasIdentityAccountingCalendarChanged(this, previous));
        }

        /// <summary>
        /// A null value means the field was removed and a null previous means it was added.
        /// </summary>
        public void OnResourceFieldChanged(ResourceFieldInfo value, ResourceFieldInfo previous, EntityId sourceId = null)
        {
            if (value == null && previous.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedResourceFieldRemoved(this, previous));
            }
            else if (value != null && previous != null && previous.Conflicted)
            {
                Record(new ResourceAliasIdentityConflictedResourceFieldChanged(this, previous));
            }

            if (value == null)
            {
                Record(new ResourceAliasIdentityResourceFieldRemoved(this, previous));
            }
            else if (previous == null)
            {
                Record(new ResourceAliasIdentityResourceFieldAdded(this, value));
            }
            else
            {
                Record(new ResourceAliasIdentityResourceFieldChanged(this, previous));
            }
        }

        public void OnLocalFieldChanged(LocalResourceFieldInfo value, LocalResourceFieldInfo previous, EntityId sourceId = null)
        {
            if (value == null)
            {
                Record(new ResourceAliasIdentityLocalFieldRemoved(this, previous));
            }
            else if (previous == null)
            {
                Record(new ResourceAliasIdentityLocalFieldAdded(this, value));
            }
            else
            {
                Record(new ResourceAliasIdentityLocalFieldChanged(this, previous));
            }
        }

        #endregion

        public ResourceAliasSnapshot GetSnapshot()
        {
            return new ResourceAliasSnapshot
            {
                Id = Id.Value,
                Proposal = proposal.Value,
                ProposalBreakdownStructure = proposalBreakdownStructure.Value,
                Name = name.Value,
                Type = type,
                ResourceIdentity = identity.GetSnapshot(),
                Timestamp = timestamp
            };
        }

        public static ResourceAlias FromSnapshot(ResourceAliasSnapshot snapshot) => Factory.CreateFrom(snapshot);

        public static class Factory
        {
            /// <summary>
            /// For new aliases; records ResourceAliasCreated. The snapshot path records no event.
            /// </summary>
            public static ResourceAlias Create(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure,
                StandardName name, ResourceIdentity identity, ResourceAliasType type)
            {
                var entity = new ResourceAlias(id, proposal, proposalBreakdownStructure, name, identity, type);

                entity.Record(new ResourceAliasCreated(entity));

                return entity;
            }

            public static ResourceAlias CreateFrom(ResourceAliasSnapshot snapshot)
            {
                if (snapshot is null) throw new ArgumentNullException(nameof(snapshot));

                var identity = ResourceIdentity.Factory.CreateFrom(snapshot.ResourceIdentity);

                return new ResourceAlias(snapshot.Id, snapshot.Proposal, snapshot.ProposalBreakdownStructure,
                    snapshot.Name, identity, snapshot.Type) { timestamp = snapshot.Timestamp };
            }

            /// <summary>
            /// Same as Create, except that it records ResourceAliasImported.
            /// </summary>
            public static ResourceAlias Import(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure,
                StandardName name, ResourceIdentity identity, ResourceAliasType type = ResourceAliasType.Direct)
            {
                var entity = new ResourceAlias(id, proposal, proposalBreakdownStructure, name, identity, type);

                entity.Record(new ResourceAliasImported(entity));

                return entity;
            }

            /// <summary>
            /// The copy keeps the source's type and timestamp; the event names both source and
            /// copy.
            /// </summary>
            public static ResourceAlias CopyFrom(ResourceAlias source, EntityId id, EntityId proposal,
                EntityId proposalBreakdownStructure, StandardName name, ResourceIdentity identity)
            {
                if (source is null) throw new ArgumentNullException(nameof(source));

                var entity = new ResourceAlias(id, proposal, proposalBreakdownStructure, name, identity, source.Type);
                entity.timestamp = source.Timestamp;

                entity.Record(new ResourceAliasCopied(source, entity));

                return entity;
            }
        }
    }
}
