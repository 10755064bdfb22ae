/*
 * Domain entity for one selectable value in a task custom field's list, with a required name and
 * an optional description. Instances come only from the nested Factory: new, rebuilt from a
 * snapshot, or imported with a description. Rename and UpdateDescription raise a change
 * notification only when the value differs, and GetSnapshot flattens the entity back into a
 * snapshot.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskCustomFieldDefinitionListValue : DomainEntity<EntityId>
    {
        #region Fields

        private SpecialFieldValueName name;
        private StandardText description;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The constructor is private, so the Factory methods are the only way in; a null name is
        /// rejected, and description starts as null.
        /// </summary>
        private TaskCustomFieldDefinitionListValue(EntityId id,
            SpecialFieldValueName name) : base(id)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));

            this.name = name;
        }

        #endregion Constructor

        #region Properties

        public SpecialFieldValueName Name => name.Value;

        public StandardText Description => description;

        #endregion Properties

        #region Methods

        public void Rename(SpecialFieldValueName newName)
        {
            if (newName == null) throw new ArgumentNullException(nameof(newName));
            // Comparison uses the == operator; an equal name returns early, so no change event
            // fires.
            if (name == newName) return;

            name = newName;
            RaiseOnChanged();
        }

        /// <summary>
        /// Unlike Rename, this accepts null, which clears the description; setting the same value
        /// again does nothing.
        /// </summary>
        public void UpdateDescription(StandardText description)
        {
            if (this.description == description) return;

            this.description = description;
            RaiseOnChanged();
        }

        public TaskCustomFieldDefinitionListValueSnapshot GetSnapshot()
        {
            // A missing description is written as null rather than throwing.
            return new TaskCustomFieldDefinitionListValueSnapshot
            {
                Id = id,
                Name = name.Value,
                Description = description?.Value
            };
        }

        #endregion Methods

        #region Factory

        public static class Factory
        {
            public static TaskCustomFieldDefinitionListValue Create(EntityId id,
                SpecialFieldValueName name)
            {
                return new TaskCustomFieldDefinitionListValue(id, name);
            }

            public static TaskCustomFieldDefinitionListValue CreateFrom(TaskCustomFieldDefinitionListValueSnapshot snapshot)
            {
                if (snapshot is null)
                    throw new ArgumentNullException("Snapshot cannot be null.");

                // The description is assigned straight to the field, bypassing UpdateDescription,
                // so rebuilding does not raise a change event.
                return new TaskCustomFieldDefinitionListValue(snapshot.Id, snapshot.Name)
                {
                    description = snapshot.Description
                };
            }

            public static TaskCustomFieldDefinitionListValue Import(EntityId id,
                SpecialFieldValueName name,
                StandardText description)
            {
                return new TaskCustomFieldDefinitionListValue(id, name)
                {
                    description = description
                };
            }
        }

        #endregion Factory
    }
}
