/*
 * Aggregate root for an access tag with a name and a description, built only through the nested
 * Factory because the constructor is private. Factory.Create records an AccessTagCreated event,
 * while CreateFrom rebuilds an instance from an AccessTagSnapshot without recording one. A rename
 * records AccessTagRenamed with the previous name and raises a change notification, and
 * GetSnapshot flattens the current state back into a snapshot.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class AccessTag : AggregateRoot
    {
        private StandardName name;
        private StandardText description;

        private AccessTag(EntityId id, StandardName name, StandardText description)
            : base(id)
        {            
            this.name = name;
            this.description = description;
        }

        public StandardName Name => name;

        /// <summary>
        /// Null is rejected, and when the new name == the current one the method returns early, so
        /// a no-op rename produces no AccessTagRenamed event and no change notification.
        /// </summary>
        public void Update(StandardName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (name == this.name)
            {
                return;
            }

            // The old name is kept before the assignment so the event can carry it alongside the
            // new one.
            var previous = this.name;
            this.name = name;
            Record(new AccessTagRenamed(this, previous));
            RaiseOnChanged();
        }

        public StandardText Description => description;

        /// <summary>
        /// Unlike the rename, setting the description records no event, raises no change
        /// notification and does not reject null.
        /// </summary>
        public void Update(StandardText description)
        {
            this.description = description;
        }

        public AccessTagSnapshot GetSnapshot()
            => new AccessTagSnapshot()
            {
                Id = Id.Value,
                Name = name,
                Description = description
            };

        /// <summary>
        /// onDelete runs before AccessTagDeleted is recorded, so if the callback throws, the
        /// deletion event is never recorded.
        /// </summary>
        public static void Delete(AccessTag accessTag, Action<AccessTag> onDelete)
        {
            if (accessTag == null)
            {
                throw new ArgumentNullException(nameof(accessTag));
            }

            onDelete?.Invoke(accessTag);
            accessTag.Record(new AccessTagDeleted(accessTag));
        }

        public static class Factory
        {
            public static AccessTag Create(EntityId id, StandardName name, StandardText description)
            {
                var exemptionScope = new AccessTag(id, name, description);
                exemptionScope.Record(new AccessTagCreated(exemptionScope));
                return exemptionScope;
            }

            public static AccessTag CreateFrom(AccessTagSnapshot snapshot)
                => new AccessTag(snapshot.Id, snapshot.Name, snapshot.Description);
        }
    }
}
