/*
 * Immutable value object naming a destination by an optional id plus a conflict flag. Equality
 * comes from the id and the flag returned by GetValueObjectAttributes. It converts to and from
 * DestinationSnapshot for storage.
 */
using System;
using System.Collections.Generic;
using static VALNOTEC.BELROTIX.Estimator.Data.Proposal.TravelSnapshot;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DestinationInfo : ValueObject<DestinationInfo>, IBaseInfo
    {
        /// <summary>
        /// Shared instance with no id and no conflict; HasValue is false on it.
        /// </summary>
        public static readonly DestinationInfo Empty
            = new DestinationInfo(NullableId.Null, false);

        /// <summary>
        /// Passing a null NullableId throws, so even Create(NullableId) rejects null. Use
        /// NullableId.Null for "no destination".
        /// </summary>
        private DestinationInfo(NullableId id, bool conflicted) {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Conflicted = conflicted;
        }

        public NullableId Id { get; }

        public bool HasValue => !Id.IsNull;

        public bool Conflicted { get; }

        public DestinationSnapshot GetSnapshot() => new DestinationSnapshot {
            Id = Id.Nullable,
            Conflicted = Conflicted
        };

        /// <summary>
        /// Both members take part in comparison, so two infos with the same id but different
        /// Conflicted flags are not equal.
        /// </summary>
        protected sealed override IEnumerable<object> GetValueObjectAttributes() {
            return new object[] {
                Id,
                Conflicted
            };
        }

        public static DestinationInfo Create(NullableId id, bool conflicted = false)
            => new DestinationInfo(id, conflicted);

        public static DestinationInfo Create(Guid id, bool conflicted = false)
            => new DestinationInfo(NullableId.Create(new EntityId(id)), conflicted);

        public static DestinationInfo CreateFrom(DestinationSnapshot snapshot) {
            // A snapshot whose Id is null maps to NullableId.Null. For example, { Id = null,
            // Conflicted = true } gives HasValue false and Conflicted true.
            var id = snapshot.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Id.Value)) : NullableId.Null;
            return new DestinationInfo(id, snapshot.Conflicted);
        }
    }
}
