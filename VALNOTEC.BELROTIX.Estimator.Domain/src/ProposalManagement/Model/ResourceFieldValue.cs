/*
 * ResourceFieldValue is a named resource-field value with an optional description, built through
 * its nested Factory in one of four ways: from explicit values, from a stored snapshot, as a copy
 * under a proposal relocator, or from a sync DTO. GetSnapshot and Factory.CreateFrom(snapshot) are
 * the two halves of a round trip through ResourceFieldValueSnapshot. Name handling, change
 * notification and the last-sync stamp come from SpecialDataBaseEntity.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceFieldValue : SpecialDataBaseEntity
    {
        /// <summary>
        /// The constructor does not check this for null, so it may be null; GetSnapshot handles
        /// that case.
        /// </summary>
        private StandardText description;

        private ResourceFieldValue(EntityId id, SpecialFieldValueName name, StandardText description)
            : base(id, name)
        {
            this.description = description;
        }

        public StandardText Description { get { return description; } }

        /// <summary>
        /// This always raises a change, even when the description is the same, whereas the base
        /// Update only raises when the name differs.
        /// </summary>
        public void Sync(StandardText description)
        {
            this.description = description;
            RaiseOnChanged();
        }

        public ResourceFieldValueSnapshot GetSnapshot()
        {
            ResourceFieldValueSnapshot snapshot = new ResourceFieldValueSnapshot();
            snapshot.Id = id.Value;
            snapshot.Name = Name.Value;
            // A null description is stored in the snapshot as null rather than throwing.
            snapshot.Description = description?.Value;
            return snapshot;
        }

        public static class Factory
        {
            public static ResourceFieldValue Create(EntityId id, SpecialFieldValueName name, StandardText description)
                => new ResourceFieldValue(id, name, description);

            public static ResourceFieldValue CreateFrom(ResourceFieldValueSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                return new ResourceFieldValue(snapshot.Id, snapshot.Name, snapshot.Description);
            }

            public static ResourceFieldValue CopyFrom(ResourceFieldValue source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }
                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }
                // Only the id is remapped, by passing the source id through the relocator's
                // resource-field value map; the name and description objects are reused as they
                // are.
                return new ResourceFieldValue(new EntityId(relocator.SourceData.ResourceFields.Values.Relocate(source.Id.Value)), source.Name, source.Description);
            }

            public static ResourceFieldValue CreateFrom(ResourceFieldValueSyncDTO dto)
            {
                if (dto == null)
                {
                    throw new ArgumentNullException(nameof(dto));
                }
                // Sync DTOs never supply an id, so each one gets a newly generated EntityId.
                return new ResourceFieldValue(EntityId.NextId(), dto.Name, dto.Description);
            }
        }
    }
}
