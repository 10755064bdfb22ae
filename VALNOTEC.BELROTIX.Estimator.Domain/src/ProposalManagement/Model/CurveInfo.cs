/*
 * Immutable reference to an optional curve by id, with a conflict flag. It is built through the
 * Create overloads or Empty, and unlike the BaseInfo types it has no input type, kind or snapshot
 * conversion.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class CurveInfo : ValueObject<CurveInfo>
    {
        public static readonly CurveInfo Empty = new CurveInfo(NullableId.Null, false);

        /// <summary>
        /// Protected rather than private, so a subclass can construct it; NullableId.Null, not
        /// null, means no curve.
        /// </summary>
        protected CurveInfo(NullableId id, bool conflicted)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Conflicted = conflicted;
        }

        public NullableId Id { get; }

        public bool HasValue => !Id.IsNull;

        public bool Conflicted { get; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Id, Conflicted };
        }

        #region Factory Methods

        public static CurveInfo Create(NullableId id, bool conflicted = false)
        {
            return new CurveInfo(id, conflicted);
        }

        public static CurveInfo Create(Guid id, bool conflicted = false)
        {
            return new CurveInfo(NullableId.Create(new EntityId(id)), conflicted);
        }

        #endregion
    }
}
