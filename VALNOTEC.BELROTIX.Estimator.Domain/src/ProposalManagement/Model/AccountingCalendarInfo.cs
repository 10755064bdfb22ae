/*
 * Wraps an optional accounting calendar id and a conflict flag as an immutable value, and converts
 * it to and from ResourceIdentitySnapshot.AccountingCalendarSnapshot. The constructor is private,
 * so instances come only from the Create overloads, CreateFrom or the shared Empty value. The
 * input type passed to the base is always null for this kind.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class AccountingCalendarInfo : BaseInfo<AccountingCalendarInfo>
    {
        /// <summary>
        /// Empty holds NullableId.Null, so HasValue and IsOverride are false for it.
        /// </summary>
        public static readonly AccountingCalendarInfo Empty = new AccountingCalendarInfo(NullableId.Null, false);

        #region Constructors

        private AccountingCalendarInfo(NullableId id, bool conflicted)
            : base(id, null, conflicted)
        {
        }

        #endregion

        #region Properties

        protected override InfoType InfoType => Model.InfoType.AccountingCalendar;

        #endregion

        #region Interface Methods

        public ResourceIdentitySnapshot.AccountingCalendarSnapshot GetSnapshot()
        {
            return new ResourceIdentitySnapshot.AccountingCalendarSnapshot
            {
                Id = Id.Nullable,
                Conflicted = Conflicted
            };
        }

        #endregion

        #region Factory Methods

        public static AccountingCalendarInfo Create(NullableId id, bool conflicted = false)
        {
            return new AccountingCalendarInfo(id, conflicted);
        }

        public static AccountingCalendarInfo Create(Guid id, bool conflicted = false)
        {
            return new AccountingCalendarInfo(NullableId.Create(new EntityId(id)), conflicted);
        }

        public static AccountingCalendarInfo CreateFrom(ResourceIdentitySnapshot.AccountingCalendarSnapshot snapshot)
        {
            // A snapshot without an id becomes NullableId.Null rather than an EntityId, so
            // GetSnapshot followed by CreateFrom gives back an equal pair of id and flag.
            return new AccountingCalendarInfo(snapshot.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Id.Value)) : NullableId.Null,
                snapshot.Conflicted);
        }

        #endregion
    }
}
