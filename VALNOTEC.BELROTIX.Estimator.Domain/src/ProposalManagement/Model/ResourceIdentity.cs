/*
 * Holds the resource, indirect pool, rate band and accounting calendar that make up one resource
 * identity, plus two sets of field values keyed by definition. No public member changes an
 * instance in place: each change hands back a new identity through its out parameter. Most update
 * methods return the same instance when nothing changed. Otherwise they report the old and new
 * part to the validator, build the replacement through Factory.Create with every other part
 * carried over, copy the listener onto it and raise the change event from the new instance.
 * Snapshots convert the identity to and from the data-layer form.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Proposal = VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Equality is by content: the four parts and the entries of both field dictionaries decide it,
    /// while the listener and validator play no part.
    /// </summary>
    public sealed class ResourceIdentity : ValueObject<ResourceIdentity>
    {
        #region members

        private ResourceInfo resource;
        private IndirectPoolInfo indirectPool;
        private RateBandInfo rateBand;
        private AccountingCalendarInfo accountingCalendar;
        /// <summary>
        /// Keyed by each field's Definition, so an identity holds at most one resource field per
        /// definition.
        /// </summary>
        private IDictionary<EntityId, ResourceFieldInfo> resourceFields;
        private IDictionary<EntityId, LocalResourceFieldInfo> localFields;
        /// <summary>
        /// Built in the constructor around this instance. HasConflicts reads from it, and the part
        /// and resource-field updates report old and new values to it before building the
        /// replacement.
        /// </summary>
        private ResourceIdentityValidator identityValidator;
        /// <summary>
        /// Holds a single listener, replaced by each Register call. Update methods copy it onto
        /// each new instance so that notifications follow the chain of identities.
        /// </summary>
        private IIdentityEventListener listener;

        #endregion members

        #region constructors

        /// <summary>
        /// Private, so instances come only from the Factory methods. The four parts are stored
        /// without a null check here; only the update methods reject null.
        /// </summary>
        private ResourceIdentity(ResourceInfo resource, IndirectPoolInfo indirectPool, RateBandInfo rateBand,
            IEnumerable<ResourceFieldInfo> resourceFields, IEnumerable<LocalResourceFieldInfo> localFields, AccountingCalendarInfo accountingCalendar)
        {
            this.resource = resource;
            this.indirectPool = indirectPool;
            this.rateBand = rateBand;
            this.accountingCalendar = accountingCalendar;

            // A null sequence becomes empty, so a missing set yields an empty dictionary rather
            // than a null field.
            resourceFields = resourceFields ?? Enumerable.Empty<ResourceFieldInfo>();
            localFields = localFields ?? Enumerable.Empty<LocalResourceFieldInfo>();
            // ToDictionary copies the entries into a dictionary owned by this instance. It throws
            // ArgumentException when two fields share a Definition, so duplicate input stops
            // construction.
            this.resourceFields = resourceFields.ToDictionary(f => f.Definition);
            this.localFields = localFields.ToDictionary(f => f.Definition);

            // Created after every field is assigned, so anything it reads from this instance is
            // already set.
            this.identityValidator = new ResourceIdentityValidator(this);
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Comes from the validator's state, not from scanning the parts' Conflicted flags here.
        /// </summary>
        public bool HasConflicts
        {
            get { return identityValidator.HasConflictedEntities; }
        }

        #region resource

        public ResourceInfo Resource
        {
            get { return this.resource; }
        }

        /// <summary>
        /// A null resource throws and an equal one (by ==) returns this with no event. Otherwise
        /// sourceId is passed through unchanged to the listener as part of the event.
        /// </summary>
        public void UpdateResource(ResourceInfo resource, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            if (this.resource == resource) // identity do not change becuase the resource hasn't changed
            {
                identity = this;
                return;
            }

            // Captured before the replacement is built, so the event can report what was replaced.
            var previous = this.resource;

            identityValidator.Update(this.resource, resource);

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, localFields.Values, accountingCalendar);
            // Must come before the raise; without it the new instance has no listener and the
            // event is silently dropped.
            identity.Register(listener);

            // Raised on the new instance, so the listener receives the new resource read from it
            // together with previous.
            identity.RaiseOnResourceChanged(previous, sourceId);
        }

        #endregion resource

        #region indirect pool

        public IndirectPoolInfo IndirectPool
        {
            get { return this.indirectPool; }
        }

        /// <summary>
        /// Same steps as UpdateResource, applied to the indirect pool.
        /// </summary>
        public void UpdateIndirectPool(IndirectPoolInfo indirectPool, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (indirectPool == null)
            {
                throw new ArgumentNullException(nameof(indirectPool));
            }

            if (this.indirectPool == indirectPool) // identity do not change becuase the indirect pool hasn't changed
            {
                identity = this;
                return;
            }

            var previous = this.indirectPool;

            identityValidator.Update(this.indirectPool, indirectPool);

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, localFields.Values, accountingCalendar);
            identity.Register(listener);

            identity.RaiseOnIndirectPoolChanged(previous, sourceId);
        }

        #endregion indirect pool

        #region rate band

        public RateBandInfo RateBand
        {
            get { return this.rateBand; }
        }

        /// <summary>
        /// Same steps as UpdateResource, applied to the rate band.
        /// </summary>
        public void UpdateRateBand(RateBandInfo rateBand, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (rateBand == null)
            {
                throw new ArgumentNullException(nameof(rateBand));
            }

            if (this.rateBand == rateBand) // identity do not change becuase the rate band hasn't changed
            {
                identity = this;
                return;
            }

            var previous = this.rateBand;

            identityValidator.Update(this.rateBand, rateBand);

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, localFields.Values, accountingCalendar);
            identity.Register(listener);

            identity.RaiseOnRateBandChanged(previous, sourceId);
        }

        #endregion rate band

        #region accounting calendar

        public AccountingCalendarInfo AccountingCalendar
        {
            get { return this.accountingCalendar; }
        }

        /// <summary>
        /// Same pattern as the other part updates, except that no sourceId is taken or passed on to
        /// the listener.
        /// </summary>
        public void UpdateAccountingCalendar(AccountingCalendarInfo accountingCalendar, out ResourceIdentity identity)
        {
            if (accountingCalendar == null)
            {
                throw new ArgumentNullException(nameof(accountingCalendar));
            }

            if (this.accountingCalendar == accountingCalendar) // identity do not change becuase the accounting calendar hasn't changed
            {
                identity = this;
                return;
            }

            var previous = this.accountingCalendar;

            identityValidator.Update(this.accountingCalendar, accountingCalendar);

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, localFields.Values, accountingCalendar);
            identity.Register(listener);

            identity.RaiseOnAccountingCalendarChanged(previous);
        }

        #endregion accounting calendar

        #region assignable field

        /// <summary>
        /// Adds or replaces the field stored under its Definition. There is no equality check, so
        /// passing a field equal to the stored one still builds a new identity and raises an event.
        /// </summary>
        public void UpdateResourceField(ResourceFieldInfo resourceField, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (resourceField == null)
            {
                throw new ArgumentNullException(nameof(resourceField));
            }

            // preValue stays null when the definition has no field yet, which selects the add
            // branch below.
            resourceFields.TryGetValue(resourceField.Definition, out ResourceFieldInfo preValue);
            // Works on a copy so that this instance keeps its old fields; only the new identity
            // sees the change.
            var fields = new Dictionary<EntityId, ResourceFieldInfo>(resourceFields);

            if (preValue != null)
            {
                identityValidator.Update(preValue, resourceField);
                fields[resourceField.Definition] = resourceField;
            }
            else
            {
                // An added field has no predecessor, so the validator receives it as both the old
                // and the new value.
                identityValidator.Update(resourceField, resourceField);
                fields.Add(resourceField.Definition, resourceField);
            }

            // The field has been written into a copy of this instance's dictionary. The new identity
            // copies the dictionary's values into its own.
            identity = Factory.Create(resource, indirectPool, rateBand, fields.Values, localFields.Values, accountingCalendar);
            identity.Register(listener);

            // preValue is null for an added field, which lets the listener tell an add from a
            // replace.
            identity.RaiseOnResourceFieldChanged(resourceField, preValue, sourceId);
        }

        /// <summary>
        /// Returns this with no event when the definition has no field. The validator is not told
        /// about removals. The event carries null as the new value and the removed field as
        /// previous.
        /// </summary>
        public void RemoveResourceField(EntityId definition, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            resourceFields.TryGetValue(definition, out ResourceFieldInfo preValue);

            if (preValue == null)
            {
                identity = this;
                return;
            }

            var fields = new Dictionary<EntityId, ResourceFieldInfo>(resourceFields);
            fields.Remove(definition);

            identity = Factory.Create(resource, indirectPool, rateBand, fields.Values, localFields.Values, accountingCalendar);
            identity.Register(listener);

            identity.RaiseOnResourceFieldChanged(null, preValue, sourceId);
        }

        /// <summary>
        /// Returns null when no field uses the definition.
        /// </summary>
        public ResourceFieldInfo GetResourceFieldInfo(EntityId definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            resourceFields.TryGetValue(definition, out ResourceFieldInfo info);

            return info;
        }

        /// <summary>
        /// Scans the values linearly, comparing each Value with ==. It returns the first match in
        /// the dictionary's enumeration order, or null when none matches. valueId is not checked
        /// for null.
        /// </summary>
        public ResourceFieldInfo GetResourceFieldInfoByValue(EntityId valueId)
        {
            return resourceFields.Values.FirstOrDefault(i => i.Value == valueId);
        }

        /// <summary>
        /// Returns the dictionary's own value collection rather than a copy.
        /// </summary>
        public IEnumerable<ResourceFieldInfo> GetResourceFieldInfoList()
        {
            return resourceFields.Values;
        }

        /// <summary>
        /// Same add-or-replace steps as UpdateResourceField, but the validator is not called and
        /// equal values are not short-circuited.
        /// </summary>
        public void UpdateLocalField(LocalResourceFieldInfo localField, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (localField == null)
            {
                throw new ArgumentNullException(nameof(localField));
            }

            localFields.TryGetValue(localField.Definition, out LocalResourceFieldInfo preValue);
            var fields = new Dictionary<EntityId, LocalResourceFieldInfo>(localFields);

            if (preValue != null)
            {
                fields[localField.Definition] = localField;
            }
            else
            {
                fields.Add(localField.Definition, localField);
            }

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, fields.Values, accountingCalendar);
            identity.Register(listener);

            identity.RaiseOnLocalFieldChanged(localField, preValue, sourceId);
        }

        /// <summary>
        /// Always builds a new identity, even when the definition is absent. The event is raised
        /// only when a field was actually removed.
        /// </summary>
        public void RemoveLocalResourceField(EntityId definition, out ResourceIdentity identity, EntityId sourceId = null)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            localFields.TryGetValue(definition, out LocalResourceFieldInfo preValue);

            var fields = new Dictionary<EntityId, LocalResourceFieldInfo>(localFields);
            fields.Remove(definition);

            identity = Factory.Create(resource, indirectPool, rateBand, resourceFields.Values, fields.Values, accountingCalendar);
            identity.Register(listener);

            if (preValue != null)
            {
                identity.RaiseOnLocalFieldChanged(null, preValue, sourceId);
            }
        }

        /// <summary>
        /// Returns null when no local field uses the definition.
        /// </summary>
        public LocalResourceFieldInfo GetLocalField(EntityId definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            localFields.TryGetValue(definition, out LocalResourceFieldInfo info);

            return info;
        }

        public IEnumerable<LocalResourceFieldInfo> GetLocalFieldInfoList()
        {
            return localFields.Values;
        }

        #endregion assignable field

        #endregion properties

        #region methods

        #region snapshot

        /// <summary>
        /// Produces the data-layer form that Factory.CreateFrom reads back. The List constructors
        /// run the lazy field iterators right away, so the snapshot holds its own lists rather than
        /// views onto this instance's dictionaries.
        /// </summary>
        public Data.Proposal.ResourceIdentitySnapshot GetSnapshot()
        {
            var snapshot = new Data.Proposal.ResourceIdentitySnapshot
            {
                Resource = GetResourceSnapshot(),
                IndirectPool = GetIndirectPoolSnapshot(),
                RateBand = GetRateBandSnapshot(),
                AccountingCalendar = GetAccountingCalendarSnapshot(),
                ResourceFields = new List<Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot>(GetResourceFieldSnapshots()),
                LocalFields = new List<Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot>(GetLocalResourceFieldSnapshots())
            };

            return snapshot;
        }

        private Data.Proposal.ResourceIdentitySnapshot.ResourceSnapshot GetResourceSnapshot()
        {
            // resource is dereferenced without a check, so it must be non-null here.
            // InputType?.Value stores null when no input type is set.
            var isnapshot = new Data.Proposal.ResourceIdentitySnapshot.ResourceSnapshot
            {
                Id = resource.Id.Nullable,
                InputType = resource.InputType?.Value,
                Conflicted = resource.Conflicted
            };

            return isnapshot;
        }

        private Data.Proposal.ResourceIdentitySnapshot.IndirectPoolSnapshot GetIndirectPoolSnapshot()
        {
            // indirectPool must be non-null, for the same reason.
            var isnapshot = new Data.Proposal.ResourceIdentitySnapshot.IndirectPoolSnapshot
            {
                Id = indirectPool.Id.Nullable,
                Conflicted = indirectPool.Conflicted
            };

            return isnapshot;
        }

        private Data.Proposal.ResourceIdentitySnapshot.RateBandSnapshot GetRateBandSnapshot()
        {
            // Same shape as the resource snapshot: rateBand must be non-null, and a missing input
            // type is stored as null.
            var isnapshot = new Data.Proposal.ResourceIdentitySnapshot.RateBandSnapshot
            {
                Id = rateBand.Id.Nullable,
                InputType = rateBand.InputType?.Value,
                Conflicted = rateBand.Conflicted
            };

            return isnapshot;
        }

        private Data.Proposal.ResourceIdentitySnapshot.AccountingCalendarSnapshot GetAccountingCalendarSnapshot()
        {
            var isnapshot = new Data.Proposal.ResourceIdentitySnapshot.AccountingCalendarSnapshot
            {
                Id = accountingCalendar.Id.Nullable,
                Conflicted = accountingCalendar.Conflicted
            };

            return isnapshot;
        }

        /// <summary>
        /// Lazy iterator. Definition and Value are unwrapped to their underlying values, which
        /// GetResourceFieldsFrom hands back to ResourceFieldInfo.Create on the way in.
        /// </summary>
        private IEnumerable<Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots()
        {
            foreach (var entity in resourceFields.Values)
            {
                yield return new Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot
                {
                    Definition = entity.Definition.Value,
                    Value = entity.Value.Value,
                    Conflicted = entity.Conflicted
                };
            }
        }

        /// <summary>
        /// Local field Definition and Value are copied as they are, with no unwrapping.
        /// </summary>
        private IEnumerable<Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot> GetLocalResourceFieldSnapshots()
        {
            foreach (var entity in localFields.Values)
            {
                yield return new Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot
                {
                    Definition = entity.Definition,
                    Value = entity.Value
                };
            }
        }

        #endregion snapshot

        #region equals

        /// <summary>
        /// Supplies the base ValueObject with the parts that make up this value, including both
        /// field dictionaries and the calendar.
        /// </summary>
        protected override IEnumerable<Object> GetValueObjectAttributes()
        {
            return new Object[] { this.Resource, this.IndirectPool, this.RateBand, resourceFields, localFields, accountingCalendar };
        }

        /// <summary>
        /// Equal when all four parts match by == and both field dictionaries hold the same
        /// definitions with equal values. Example: two identities that differ only in one local
        /// field's Value fail at the second AreEquals call.
        /// </summary>
        public override bool Equals(ResourceIdentity other)
        {
            if (other == null)
            {
                return false;
            }

            return resource == other.resource && indirectPool == other.indirectPool && rateBand == other.rateBand && accountingCalendar == other.accountingCalendar
                && AreEquals(resourceFields, other.resourceFields) && AreEquals(localFields, other.localFields);
        }

        /// <summary>
        /// Order-independent comparison of two dictionaries. The same reference is equal, a single
        /// null is unequal and differing counts are unequal. Then every key of x must be in y with
        /// a value equal under valueComparer, which falls back to the default comparer. Equal
        /// counts plus every x key found in y means the key sets match. Example: {a:1,b:2} against
        /// {b:2,a:1} gives true; {a:1} against {a:2} fails at the value check.
        /// </summary>
        private static bool AreEquals<TKey, TValue>(IDictionary<TKey, TValue> x, IDictionary<TKey, TValue> y, IEqualityComparer<TValue> valueComparer = null)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.Count != y.Count)
            {
                return false;
            }

            valueComparer = valueComparer ?? EqualityComparer<TValue>.Default;

            foreach (var pair in x)
            {
                if (!y.TryGetValue(pair.Key, out TValue value))
                {
                    return false;
                }

                if (!valueComparer.Equals(pair.Value, value))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion equals

        #region event listener

        /// <summary>
        /// Overwrites any earlier listener. Passing null unregisters it, after which the Raise
        /// methods do nothing.
        /// </summary>
        public void Register(IIdentityEventListener listener)
        {
            this.listener = listener;
        }

        public IIdentityEventListener GetListener()
        {
            return this.listener;
        }

        /// <summary>
        /// Reads this.resource as the new value, so it must be called on the instance that already
        /// holds the change, as the update methods do.
        /// </summary>
        private void RaiseOnResourceChanged(ResourceInfo previous, EntityId sourceId = null)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnResourceChanged(this.resource, previous, sourceId);
        }

        /// <summary>
        /// Reads this.indirectPool as the new value, like RaiseOnResourceChanged.
        /// </summary>
        private void RaiseOnIndirectPoolChanged(IndirectPoolInfo previous, EntityId sourceId = null)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnIndirectPoolChanged(this.indirectPool, previous, sourceId);

        }

        /// <summary>
        /// Reads this.rateBand as the new value, like RaiseOnResourceChanged.
        /// </summary>
        private void RaiseOnRateBandChanged(RateBandInfo previous, EntityId sourceId = null)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnRateBandChanged(this.rateBand, previous, sourceId);

        }

        /// <summary>
        /// Calendar changes carry no sourceId.
        /// </summary>
        private void RaiseOnAccountingCalendarChanged(AccountingCalendarInfo previous)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnAccountingCalendarChanged(this.accountingCalendar, previous);

        }

        /// <summary>
        /// value is null for a removal and previous is null for an add. These are passed straight
        /// through, not read from this instance.
        /// </summary>
        private void RaiseOnResourceFieldChanged(ResourceFieldInfo value, ResourceFieldInfo previous, EntityId sourceId = null)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnResourceFieldChanged(value, previous, sourceId);
        }

        /// <summary>
        /// Same null convention as RaiseOnResourceFieldChanged, applied to local fields.
        /// </summary>
        private void RaiseOnLocalFieldChanged(LocalResourceFieldInfo value, LocalResourceFieldInfo previous, EntityId sourceId = null)
        {
            if (this.listener == null)
            {
                return;
            }

            this.listener.OnLocalFieldChanged(value, previous, sourceId);
        }

        #endregion event listener

        #endregion methods
        #region factory

        /// <summary>
        /// Create and Import both go straight to the constructor with identical arguments.
        /// CreateFrom rebuilds an identity from a snapshot. Every identity made here starts with no
        /// listener until Register is called.
        /// </summary>
        public static class Factory
        {
            #region constructors

            public static ResourceIdentity Create(ResourceInfo resource, IndirectPoolInfo indirectPool, RateBandInfo rateBand,
                IEnumerable<ResourceFieldInfo> resourceFields, IEnumerable<LocalResourceFieldInfo> localFields, AccountingCalendarInfo accountingCalendar)
            {
                return new ResourceIdentity(resource, indirectPool, rateBand, resourceFields, localFields, accountingCalendar);
            }

            /// <summary>
            /// A null snapshot throws. Its ResourceFields and LocalFields must also be non-null:
            /// the iterators passed on are themselves non-null, so the constructor's empty fallback
            /// does not apply, and a null list throws once ToDictionary enumerates it.
            /// </summary>
            public static ResourceIdentity CreateFrom(Data.Proposal.ResourceIdentitySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                return new ResourceIdentity(
                    ResourceInfo.CreateFrom(snapshot.Resource),
                    IndirectPoolInfo.CreateFrom(snapshot.IndirectPool),
                    RateBandInfo.CreateFrom(snapshot.RateBand),
                    GetResourceFieldsFrom(snapshot),
                    GetLocalFieldsFrom(snapshot),
                    AccountingCalendarInfo.CreateFrom(snapshot.AccountingCalendar));
            }

            public static ResourceIdentity Import(ResourceInfo resource, IndirectPoolInfo indirectPool, RateBandInfo rateBand,
                IEnumerable<ResourceFieldInfo> resourceFields, IEnumerable<LocalResourceFieldInfo> localFields, AccountingCalendarInfo accountingCalendar)
            {
                return new ResourceIdentity(resource, indirectPool, rateBand, resourceFields, localFields, accountingCalendar);
            }

            /// <summary>
            /// Lazy; it runs only when the constructor's ToDictionary enumerates it, so a duplicate
            /// Definition in the snapshot throws at that point.
            /// </summary>
            private static IEnumerable<ResourceFieldInfo> GetResourceFieldsFrom(Data.Proposal.ResourceIdentitySnapshot snapshot)
            {
                foreach (var item in snapshot.ResourceFields)
                {
                    yield return ResourceFieldInfo.Create(item.Definition, item.Value, item.Conflicted);
                }
            }

            /// <summary>
            /// Lazy like GetResourceFieldsFrom, and it passes Definition and Value as stored,
            /// matching GetLocalResourceFieldSnapshots.
            /// </summary>
            private static IEnumerable<LocalResourceFieldInfo> GetLocalFieldsFrom(Data.Proposal.ResourceIdentitySnapshot snapshot)
            {
                foreach (var item in snapshot.LocalFields)
                {
                    yield return LocalResourceFieldInfo.Create(item.Definition, item.Value);
                }
            }

            #endregion constructors
        }

        #endregion Factory
    }
}
