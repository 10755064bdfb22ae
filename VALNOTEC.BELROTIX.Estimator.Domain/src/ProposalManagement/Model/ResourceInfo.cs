/*
 * Resource reference within a resource identity, made of a nullable id, an optional input type
 * name and a conflict flag, with factories and mapping to and from its snapshot.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceInfo : BaseInfo<ResourceInfo>
    {
        /// <summary>
        /// Empty has no id and no input type, and it is not conflicted.
        /// </summary>
        public static readonly ResourceInfo Empty = new ResourceInfo(NullableId.Null, null, false);

        private ResourceInfo(NullableId id, StandardName inputType, bool conflicted) : base(id, inputType, conflicted) { }

        protected override InfoType InfoType => InfoType.Resource;

        public ResourceIdentitySnapshot.ResourceSnapshot GetSnapshot()
            => new ResourceIdentitySnapshot.ResourceSnapshot
            {
                Id = Id.Nullable,
                InputType = InputType?.Value,
                Conflicted = Conflicted
            };

        public static ResourceInfo Create(NullableId id, StandardName inputType, bool conflicted = false)
            => new ResourceInfo(id, inputType, conflicted);

        /// <summary>
        /// This overload always wraps inputType in a StandardName, unlike CreateFrom, which maps an
        /// empty input type to null.
        /// </summary>
        public static ResourceInfo Create(Guid id, string inputType, bool conflicted = false)
            => new ResourceInfo(NullableId.Create(new EntityId(id)), new StandardName(inputType), conflicted);

        /// <summary>
        /// A missing id maps to NullableId.Null, and a null or empty input type maps to null.
        /// GetSnapshot reverses this by writing Id.Nullable and InputType?.Value back.
        /// </summary>
        public static ResourceInfo CreateFrom(ResourceIdentitySnapshot.ResourceSnapshot snapshot)
        {
            var id = snapshot.Id.HasValue ? NullableId.Create(new EntityId(snapshot.Id.Value)) : NullableId.Null;
            var inputType = !string.IsNullOrEmpty(snapshot.InputType) ? new StandardName(snapshot.InputType) : null;

            return new ResourceInfo(id, inputType, snapshot.Conflicted);
        }
    }
}
