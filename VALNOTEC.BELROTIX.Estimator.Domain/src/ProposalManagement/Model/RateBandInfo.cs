/*
 * Immutable rate band reference: an optional id, an optional input type name and a conflict flag,
 * converted to and from ResourceIdentitySnapshot.RateBandSnapshot. Of the BaseInfo subclasses
 * shown, it is the only one that passes a real input type to the base, so two bands with the same
 * id but different input types give different attribute lists.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class RateBandInfo : BaseInfo<RateBandInfo>
    {
        public static readonly RateBandInfo Empty = new RateBandInfo(NullableId.Null, null, false);

        #region Constructors

        private RateBandInfo(NullableId id, StandardName inputType, bool conflicted)
            : base(id, inputType, conflicted)
        {
        }

        #endregion

        #region Properties

        protected override InfoType InfoType => Model.InfoType.RateBand;

        #endregion

        #region Interface Methods

        public ResourceIdentitySnapshot.RateBandSnapshot GetSnapshot()
        {
            // InputType is read through a cast to NameValue<StandardName>; a null input type
            // yields a null string in the snapshot through the null-conditional access.
            return new ResourceIdentitySnapshot.RateBandSnapshot
            {
                Id = Id.Nullable,
                InputType = ((NameValue<StandardName>)InputType)?.Value,
                Conflicted = Conflicted
            };
        }

        #endregion

        #region Factory Methods

        public static RateBandInfo Create(NullableId id, StandardName inputType, bool conflicted = false)
        {
            return new RateBandInfo(id, inputType, conflicted);
        }

        public static RateBandInfo Create(Guid id, string inputType, bool conflicted = false)
        {
            return new RateBandInfo(NullableId.Create(new EntityId(id)), new StandardName(inputType), conflicted);
        }

        public static RateBandInfo CreateFrom(ResourceIdentitySnapshot.RateBandSnapshot snapshot)
        {
            var id = snapshot.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Id.Value)) : NullableId.Null;
            // Null and empty strings both become a null input type, so an empty string is never
            // wrapped in a StandardName on this path.
            StandardName inputType = !string.IsNullOrEmpty(snapshot.InputType) ? new StandardName(snapshot.InputType) : null;
            return new RateBandInfo(id, inputType, snapshot.Conflicted);
        }

        #endregion
    }
}
