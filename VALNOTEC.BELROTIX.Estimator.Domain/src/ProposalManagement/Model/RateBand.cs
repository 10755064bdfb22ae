/*
 * RateBand is a named entity carrying a description and an input type, and it can be updated in
 * place, flattened into a RateBandSnapshot, or rebuilt. Its nested Factory builds one from raw
 * values, restores one from a snapshot, or clones one under a new id supplied by a
 * ProposalRelocator.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using Estimator.Data.Proposal;
    using SharedKernel;
    using SharedKernel.ValueObjects;
    using System;

    public sealed class RateBand : DataBaseEntity
    {
        StandardText description;
        StandardName inputType;

        RateBand(EntityId id, StandardName name, StandardText description, StandardName inputType) : base(id, name)
        {
            this.description = description;
            this.inputType = inputType;
        }

        public StandardText Description => description;

        public StandardName InputType => inputType;

        /// <summary>
        /// Both values are replaced together, then the change notification fires even when the new
        /// values equal the old ones.
        /// </summary>
        public void Sync(StandardText description, StandardName inputType)
        {
            this.description = description;
            this.inputType = inputType;

            RaiseOnChanged();
        }

        /// <summary>
        /// The description is optional and becomes null in the snapshot when absent, while the
        /// input type is read without a null check.
        /// </summary>
        public RateBandSnapshot GetSnapshot()
        {
            return new RateBandSnapshot
            {
                Id = id.Value,
                Name = Name.Value,
                Description = description?.Value,
                InputType = inputType.Value,
            };
        }

        public static class Factory
        {
            public static RateBand Create(EntityId id, StandardName name, StandardText description, StandardName inputType)
            {
                return new RateBand(id, name, description, inputType);
            }

            public static RateBand CreateFrom(RateBandSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                return new RateBand(snapshot.Id, snapshot.Name, snapshot.Description, snapshot.InputType);
            }

            /// <summary>
            /// Only the id changes: the relocator's rate-band mapping turns the source id into the
            /// copy's id, and name, description and input type are passed through from the source.
            /// </summary>
            public static RateBand CopyFrom(RateBand source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                var copyId = new EntityId(relocator.SourceData.RateBands.Relocate(source.Id.Value));

                return new RateBand(copyId, source.Name, source.Description, source.InputType);
            }
        }
    }
}
