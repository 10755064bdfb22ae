/*
 * Tracks which parts of a resource identity are in conflict and controls the order in which they
 * may be replaced. The constructor collects the ids of conflicted entries among the resource,
 * indirect pool, rate band, accounting calendar and custom field infos. Update drops an entry as
 * it is replaced with a non-conflicted one, and HasConflictedEntities reports whether any remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceIdentityValidator
    {
        private IList<NullableId> entities = new List<NullableId>();

        public ResourceIdentityValidator(ResourceIdentity identity)
        {
            Load(identity.Resource);
            Load(identity.IndirectPool);
            Load(identity.RateBand);
            Load(identity.AccountingCalendar);

            foreach (var custom in identity.GetResourceFieldInfoList())
            {
                Load(custom);
            }
        }

        private void Load(IBaseInfo entity)
        {
            // Every part of the identity, including each custom field info, must be non-null, or
            // construction throws.
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            if (entity.Conflicted)
            {
                this.entities.Add(entity.Id);
            }
        }

        public bool HasConflictedEntities => this.entities.Any();

        public void Update(IBaseInfo current, IBaseInfo @new)
        {
            if (current == null)
            {
                throw new ArgumentNullException(nameof(current));
            }

            if (@new == null)
            {
                throw new ArgumentNullException(nameof(@new));
            }

            if (@new.Conflicted)
            {
                throw new InvalidOperationException("Must set a valid id");
            }

            // While conflicts remain, only a conflicted entry may be replaced. Once the list is
            // empty, any update passes this check.
            if (!current.Conflicted && this.HasConflictedEntities)
            {
                throw new InvalidOperationException("Resolve conflicts first");
            }

            var item = this.entities.FirstOrDefault(e => e == current.Id);
            if (item != null)
            {
                this.entities.Remove(item);
            }
        }
    }
}
