/*
 * Base classes for sync-tracked entities with a required name. Renaming through Update and every
 * OnChanged notification stamp the last-sync time. The non-generic form fixes the id type to
 * EntityId and rejects null ids.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class SpecialDataBaseEntity<TId> : DomainEntity<TId>
    {
        private SpecialFieldValueName name;
        /// <summary>
        /// This stays at DateTime's default until UpdateSync runs, and the constructor does not set
        /// it.
        /// </summary>
        protected DateTime lastSync;

        protected SpecialDataBaseEntity(TId id, SpecialFieldValueName name)
            : base(id)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            this.name = name;
        }

        public SpecialFieldValueName Name { get { return name; } }

        public DateTime LastSync => lastSync;

        public void Update(SpecialFieldValueName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // A rename that yields an equal name raises no change, so the sync stamp keeps its old
            // value.
            if (this.name != name)
            {
                this.name = name;
                RaiseOnChanged();
            }
        }

        /// <summary>
        /// Passing nothing, or DateTime's default, stamps the current UTC time, so the default
        /// value itself can never be stored; UpdateSync(t) for any other t stores t exactly.
        /// </summary>
        public void UpdateSync(DateTime sync = default) => lastSync = sync == default ? DateTime.UtcNow : sync;

        protected override void OnChanged()
        {
            base.OnChanged();
            // The base handling runs first, and then every change refreshes lastSync to the
            // current UTC time.
            UpdateSync();
        }
    }

    public abstract class SpecialDataBaseEntity : SpecialDataBaseEntity<EntityId>
    {
        protected SpecialDataBaseEntity(EntityId id, SpecialFieldValueName name)
            : base(id, name)
        {
        }

        /// <summary>
        /// This override adds a null check for the EntityId.
        /// </summary>
        protected override void Validate(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
        }
    }
}
