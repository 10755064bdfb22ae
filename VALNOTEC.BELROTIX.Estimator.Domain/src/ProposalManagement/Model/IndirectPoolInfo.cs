/*
 * Immutable indirect pool reference: an optional id and a conflict flag, with conversion to and
 * from ResourceIdentitySnapshot.IndirectPoolSnapshot. The private constructor leaves the Create
 * overloads, CreateFrom and Empty as the only ways to get an instance, and the input type given to
 * the base is always null.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class IndirectPoolInfo : BaseInfo<IndirectPoolInfo>
    {
        public static readonly IndirectPoolInfo Empty = new IndirectPoolInfo(NullableId.Null, false);

        #region Constructors

        private IndirectPoolInfo(NullableId id, bool conflicted)
            : base(id, null, conflicted)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returned to BaseInfo, which adds it to the attribute list next to the id, the flag and
        /// the input type.
        /// </summary>
        protected override InfoType InfoType => Model.InfoType.IndirectPool;

        #endregion

        #region Interface Methods

        public ResourceIdentitySnapshot.IndirectPoolSnapshot GetSnapshot()
        {
            return new ResourceIdentitySnapshot.IndirectPoolSnapshot
            {
                Id = Id.Nullable,
                Conflicted = Conflicted
            };
        }

        #endregion

        #region Factory Methods

        public static IndirectPoolInfo Create(NullableId id, bool conflicted = false)
        {
            return new IndirectPoolInfo(id, conflicted);
        }

        public static IndirectPoolInfo Create(Guid id, bool conflicted = false)
        {
            return new IndirectPoolInfo(NullableId.Create(new EntityId(id)), conflicted);
        }

        public static IndirectPoolInfo CreateFrom(ResourceIdentitySnapshot.IndirectPoolSnapshot snapshot)
        {
            // A missing snapshot id maps to NullableId.Null, so an empty pool survives a snapshot
            // round trip.
            return new IndirectPoolInfo(snapshot.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Id.Value)) : NullableId.Null,
                snapshot.Conflicted);
        }

        #endregion
    }
}
