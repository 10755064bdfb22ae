/*
 * A database entity for a resource record. The DataBaseEntity base holds its id and name, and this
 * class adds a required type, an optional description and class, and an input type. The
 * constructor is private, so other code creates instances through the nested Factory: from plain
 * values, from a ResourceSnapshot, or by copying another resource under an id remapped by a
 * ProposalRelocator. Sync overwrites the four attributes in place and then raises the change
 * notification.
 */
using System;
using SharedKernel = VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class Resource: DataBaseEntity
	{
        private StandardText description;
        private StandardName type;
        private OptionalName @class;
        private StandardName inputType;

        #region Constructors
        /// <summary>
        /// Only type is null-checked here; the id and name are passed to the base constructor.
        /// </summary>
        private Resource(EntityId id, StandardName name, StandardText description, StandardName type, OptionalName @class, StandardName inputType) : base(id, name)
        {
            this.type = type ?? throw new ArgumentNullException(nameof(type));
            this.description = description;
            this.@class = @class;
            this.inputType = inputType;
        }
        #endregion

        #region Properties
        public StandardText Description => description;
        public StandardName Type => type;
        public OptionalName Class => @class;
        public StandardName InputType => inputType;

        #endregion

        /// <summary>
        /// The values are assigned first and RaiseOnChanged runs last, so anything notified reads
        /// the new description, type, class and input type.
        /// </summary>
        public void Sync(StandardText description, StandardName type, OptionalName @class, StandardName inputType)
		{
            this.description = description;
            this.type = type;
            this.@class = @class;
            this.inputType = inputType;
            RaiseOnChanged();
        }

        /// <summary>
        /// A null description or class becomes null in the snapshot.
        /// </summary>
        public ResourceSnapshot GetSnapshot()
            => new ResourceSnapshot
            {
                Id = Id.Value,
                Name = Name.Value,
                Description = description?.Value,
                Type = type.Value,
                Class = @class?.Value,
                InputType = inputType.Value
            };

        public static class Factory
        {
            #region Factory Methods
            public static Resource Create(EntityId id, StandardName name, StandardText description, StandardName type, OptionalName @class, StandardName inputType)
            {
                return new Resource(id, name, description, type, @class, inputType);
            }

            /// <summary>
            /// The snapshot's values go through the same private constructor, so the type check
            /// also applies when restoring.
            /// </summary>
            public static Resource CreateFrom(ResourceSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));
                return new Resource(snapshot.Id, snapshot.Name, snapshot.Description, snapshot.Type, snapshot.Class, snapshot.InputType);
            }

            /// <summary>
            /// Only the id changes: it is remapped through relocator.SourceData.Resources. The
            /// name, description, type, class and input type are the same objects as in the source.
            /// </summary>
            public static Resource CopyFrom(Resource source, ProposalRelocator relocator)
            {
                if(source == null)
                    throw new ArgumentNullException(nameof(source));
                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));
                return new Resource(
                    new EntityId(relocator.SourceData.Resources.Relocate(source.Id.Value)),
                    source.Name, source.Description, source.Type, source.Class, source.InputType);
            }
            #endregion
        }
    }
}
