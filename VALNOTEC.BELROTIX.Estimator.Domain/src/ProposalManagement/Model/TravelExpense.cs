/*
 * Travel expense entry made of a fixed id and a replaceable resource identity. Each Update and
 * Remove overload hands its change to ResourceIdentity, which writes the resulting identity back
 * into the field through an out parameter. The expense id goes along with each change. Instances
 * are built only through the nested Factory and round-trip through TravelExpenseSnapshot.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using static VALNOTEC.BELROTIX.Estimator.Data.Proposal.TravelSnapshot;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelExpense : IEquatable<TravelExpense>
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so the id stays fixed for the object's
        /// lifetime.
        /// </summary>
        private EntityId id;
        /// <summary>
        /// Not readonly, because the Update and Remove methods pass it as an out argument and may
        /// replace it with a new instance.
        /// </summary>
        private ResourceIdentity identity;

        private TravelExpense(EntityId id, ResourceIdentity identity) {
            this.id = id ?? throw new ArgumentNullException(nameof(id));
            this.identity = identity ?? throw new ArgumentNullException(nameof(identity));
        }

        public EntityId Id => id;

        public ResourceIdentity Identity => this.identity;

        /// <summary>
        /// Replaces the whole identity at once; null throws, and an identity equal under
        /// ResourceIdentity's == operator leaves the field unchanged.
        /// </summary>
        public void Update(ResourceIdentity identity) {
            if (identity == null) {
                throw new ArgumentNullException(nameof(identity));
            }

            if (this.identity == identity) {
                return;
            }

            this.identity = identity;
        }

        public void Update(ResourceInfo resource) {
            // The identity method receives this.identity as its target and as the out destination.
            // The field holds whatever identity the callee assigns, with the expense id passed in
            // as context.
            this.identity.UpdateResource(resource, out this.identity, this.Id);
        }

        public void Update(IndirectPoolInfo indirectPool) {
            this.identity.UpdateIndirectPool(indirectPool, out this.identity, this.Id);
        }

        public void Update(RateBandInfo rateBand) {
            this.identity.UpdateRateBand(rateBand, out this.identity, this.Id);
        }

        public void Update(ResourceFieldInfo resourceField) {
            this.identity.UpdateResourceField(resourceField, out this.identity, this.Id);
        }

        public void Update(LocalResourceFieldInfo localField) {
            this.identity.UpdateLocalField(localField, out this.identity, this.Id);
        }

        /// <summary>
        /// Takes the field definition id rather than a field value; the identity returns the result
        /// through the same out pattern as the Update overloads.
        /// </summary>
        public void RemoveResourceField(EntityId definition) {
            this.identity.RemoveResourceField(definition, out this.identity, this.Id);
        }

        public void RemoveLocalField(EntityId definition) {
            this.identity.RemoveLocalResourceField(definition, out this.identity, this.Id);
        }

        /// <summary>
        /// The snapshot stores the raw id value and the identity's own snapshot; Factory.CreateFrom
        /// reverses both steps.
        /// </summary>
        public TravelExpenseSnapshot GetSnapshot() => new TravelExpenseSnapshot {
            ExpenseId = this.Id.Value,
            Identity = this.identity.GetSnapshot()
        };

        /// <summary>
        /// Equal when both reference the same object, or when the ids match under == and the
        /// identities match under Equals; null is never equal.
        /// </summary>
        public bool Equals(TravelExpense other) {
            if (other == null) {
                return false;
            }

            if (this == other) {
                return true;
            }

            return this.id == other.id && this.identity.Equals(other.identity);
        }

        /// <summary>
        /// Create and Import build the same object from an id and an identity. CreateFrom rebuilds
        /// one from a snapshot.
        /// </summary>
        public static class Factory
        {
            public static TravelExpense Create(EntityId id, ResourceIdentity identity) {
                return new TravelExpense(id, identity);
            }

            /// <summary>
            /// A null snapshot throws. The identity is rebuilt first, then the stored id is turned
            /// back into an EntityId by explicit conversion.
            /// </summary>
            public static TravelExpense CreateFrom(TravelExpenseSnapshot snapshot) {
                if (snapshot == null) {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                var identity = ResourceIdentity.Factory.CreateFrom(snapshot.Identity);
                return new TravelExpense((EntityId) snapshot.ExpenseId, identity);
            }

            public static TravelExpense Import(EntityId id, ResourceIdentity identity) {
                return new TravelExpense(id, identity);
            }
        }
    }
}
