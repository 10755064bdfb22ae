namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using Data.Proposal;
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represents a value of a custom field that can be selected in a local resource.
    ///     <see cref="LocalResourceCustomField" />
    /// </summary>
    public sealed class LocalResourceCustomFieldValue : DomainEntity<EntityId>
    {
        /// <summary>
        /// Required; the constructor rejects null, so every instance has a name and GetSnapshot can
        /// read name.Value without a null check.
        /// </summary>
        private SpecialFieldValueName name;

        /// <summary>
        /// Optional; stays null when built through Create, and GetSnapshot maps that to a null
        /// Description.
        /// </summary>
        private StandardText description;

        private LocalResourceCustomFieldValue(
            EntityId id,
            SpecialFieldValueName name)
            : base(id)
        {
            // Create, CreateFrom and Import all pass through here, so none of them can produce a
            // nameless value.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        ///     Factory class for <see cref="LocalResourceCustomFieldValue" />
        /// </summary>
        public static class Factory
        {
            /// <summary>
            ///     Create a <see cref="LocalResourceCustomFieldValue" />
            /// </summary>
            /// <param name="id">An <see cref="EntityId" /></param>
            /// <param name="name">A <see cref="SpecialFieldValueName" /></param>
            /// <returns><see cref="LocalResourceCustomFieldValue" /></returns>
            public static LocalResourceCustomFieldValue Create(
                EntityId id,
                SpecialFieldValueName name)
            {
                return new LocalResourceCustomFieldValue(id, name);
            }

            /// <summary>
            ///     Create a <see cref="LocalResourceCustomFieldValue" /> from a snapshot
            /// </summary>
            /// <param name="snapshot">A <see cref="LocalResourceCustomFieldValueSnapshot" /></param>
            /// <returns><see cref="LocalResourceCustomFieldValue" /></returns>
            public static LocalResourceCustomFieldValue CreateFrom(
                LocalResourceCustomFieldValueSnapshot snapshot)
            {
                // Rehydrates state only; unlike Rename or UpdateDescription, no change
                // notification is raised.
                return new LocalResourceCustomFieldValue(snapshot.Id, snapshot.Name)
                       {
                           description = snapshot.Description
                       };
            }

            /// <summary>
            ///     Create a <see cref="LocalResourceCustomFieldValue" /> during catalog importation
            /// </summary>
            /// <param name="id">A <see cref="EntityId" /></param>
            /// <param name="name">A <see cref="SpecialFieldValueName" /></param>
            /// <param name="description">A <see cref="StandardText" /></param>
            /// <returns><see cref="LocalResourceCustomFieldValue" /></returns>
            public static LocalResourceCustomFieldValue Import(
                EntityId id,
                SpecialFieldValueName name,
                StandardText description)
            {
                // Import is the only factory that sets a description at construction time; Create
                // leaves it null.
                return new LocalResourceCustomFieldValue(id, name)
                       {
                           description = description
                       };
            }
        }

        /// <summary>
        ///     The value name
        /// </summary>
        public SpecialFieldValueName Name => this.name;

        /// <summary>
        ///     The value description
        /// </summary>
        public StandardText Description => this.description;

        /// <summary>
        ///     Rename
        /// </summary>
        /// <param name="newName">The new name</param>
        public void Rename(
            SpecialFieldValueName newName)
        {
            if (newName == null)
            {
                throw new ArgumentNullException(nameof(newName));
            }

            // Skips the change notification when the name is unchanged, so a repeated rename fires
            // no event.
            if (this.name == newName)
            {
                return;
            }

            this.name = newName;
            // Raised only after the field is assigned, so handlers see the new name.
            this.RaiseOnChanged();
        }

        /// <summary>
        ///     Update the description
        /// </summary>
        /// <param name="description">The description</param>
        public void UpdateDescription(
            StandardText description)
        {
            // Null is allowed here, which clears the description; setting the same value twice
            // raises nothing.
            if (this.description == description)
            {
                return;
            }

            this.description = description;
            this.RaiseOnChanged();
        }

        /// <summary>
        ///     Get the snapshot
        /// </summary>
        /// <returns><see cref="LocalResourceCustomFieldValueSnapshot" /></returns>
        public LocalResourceCustomFieldValueSnapshot GetSnapshot()
        {
            // The snapshot holds plain values; CreateFrom reads them back as the value types, so
            // the two must stay in step.
            return new LocalResourceCustomFieldValueSnapshot
                   {
                       Id = this.id,
                       Name = this.name.Value,
                       Description = this.description?.Value
                   };
        }
    }
}
