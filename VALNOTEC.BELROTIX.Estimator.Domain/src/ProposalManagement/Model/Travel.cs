/*
 * Models one travel item of a proposal as an aggregate: the proposal and breakdown structure it
 * belongs to, its name and destination, its own resource identity, and a set of expenses keyed by
 * id, each with its own identity. The constructor registers the travel with its own identity and
 * with every expense identity through Register(this), and the On...Changed handlers turn the
 * changes they are given into recorded domain events, adding a second event when a conflicted
 * value is replaced. Travel-level Assign and Remove calls go to the identity with the identity
 * field passed as an out argument, so the field may hold a different instance afterwards.
 * Expense-level calls look up the expense by id and forward to it. GetSnapshot and
 * Factory.CreateFrom convert to and from TravelSnapshot, while the other factory methods each
 * record their own creation event.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents; 
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects; 
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Implements the identity listener contract so that the travel identity and the expense
    /// identities it registers with can report changes back to this aggregate.
    /// </summary>
    public sealed class Travel : AggregateRoot, IIdentityEventListener
    {
        private EntityId proposal;
        private EntityId proposalBreakdownStructure;

        private StandardName name;
        private DestinationInfo destination;
        /// <summary>
        /// The Assign and Remove methods below pass this field as an out argument, so it can point
        /// to a different ResourceIdentity after any such call; read the field each time rather
        /// than keeping a local copy.
        /// </summary>
        private ResourceIdentity identity;

        /// <summary>
        /// Keyed by each expense's Id, so one travel holds at most one expense per id.
        /// </summary>
        private IDictionary<EntityId, TravelExpense> expenses;
        /// <summary>
        /// Set to the current UTC time on construction; CreateFrom and CopyFrom overwrite it after
        /// the constructor has run.
        /// </summary>
        private DateTime timestamp;

        /// <summary>
        /// Private, so instances come only from the Factory methods, which decide which creation
        /// event, if any, is recorded.
        /// </summary>
        private Travel(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure,
            StandardName name, DestinationInfo destination, ResourceIdentity identity, IEnumerable<TravelExpense> expenses)
            : base(id)
        {
            // Checked before anything is registered, so a null expense list fails before the
            // travel subscribes to any identity.
            if (expenses is null) throw new ArgumentNullException(nameof(expenses));

            this.destination = destination ?? throw new ArgumentNullException(nameof(destination));
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.proposalBreakdownStructure = proposalBreakdownStructure ?? throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.identity = identity ?? throw new ArgumentNullException(nameof(identity));
            this.identity.Register(this);

            // ToDictionary throws ArgumentException when two expenses share an Id, so constructor
            // input with duplicate ids is rejected.
            this.expenses = expenses.ToDictionary(k => k.Id);

            foreach (var e in this.expenses.Values)
            {
                // Each expense identity reports to this same travel; the sourceId argument of the
                // On...Changed handlers is what separates the sources.
                e.Identity.Register(this);
            }

            timestamp = DateTime.UtcNow;
        }

        public EntityId Proposal => proposal;

        public EntityId ProposalBreakdownStructure => proposalBreakdownStructure;

        /// <summary>
        /// Moving to the breakdown structure the travel is already in returns early, so
        /// RaiseOnChanged only runs on a real change.
        /// </summary>
        public void Move(EntityId targetPBS)
        {
            if (proposalBreakdownStructure == targetPBS) return;

            proposalBreakdownStructure = targetPBS;
            RaiseOnChanged();
        }

        public StandardName Name => name;

        /// <summary>
        /// Replaces the name but records and raises nothing, unlike Move and AssignDestination.
        /// </summary>
        public void Rename(StandardName name)
        {
            if (name is null) throw new ArgumentNullException(nameof(name));

            if (this.name == name) return;

            this.name = name;
        }

        public DestinationInfo Destination => destination;

        /// <summary>
        /// An equal destination is a no-op. Otherwise the new destination always replaces the old
        /// one, and an event is recorded first only when the current destination is marked
        /// Conflicted.
        /// </summary>
        public void AssignDestination(DestinationInfo destination)
        {
            if (destination is null) throw new ArgumentNullException(nameof(destination));

            if (this.destination == destination) return;

            if (this.destination.Conflicted)
            {
                // Captured before the field is overwritten further down, so the event carries the
                // conflicted value being replaced.
                var previous = this.destination;
                Record(new TravelDestinationConflictedChanged(this, previous));
            }

            this.destination = destination;
        }

        public ResourceIdentity Identity => identity;

        /// <summary>
        /// Passing an identity equal to the current one changes nothing; otherwise both the travel
        /// identity and every expense identity are replaced.
        /// </summary>
        public void Update(ResourceIdentity identity)
        {
            if (identity is null) throw new ArgumentNullException(nameof(identity));

            if (this.identity == identity) return;

            // The new identity is registered here, as are the fresh expense identities below, so
            // this travel listens to all of them.
            this.identity = identity;
            this.identity.Register(this);

            foreach (var e in expenses.Values)
            {
                // A separate empty identity is built for each expense, with empty field arrays, so
                // no two expenses share an identity instance.
                var clone = ResourceIdentity.Factory.Create(ResourceInfo.Empty, IndirectPoolInfo.Empty, RateBandInfo.Empty, Array.Empty<ResourceFieldInfo>(), Array.Empty<LocalResourceFieldInfo>(), AccountingCalendarInfo.Empty);
                clone.Register(this);
                e.Update(clone);
            }
        }

        #region IIdentityEventListener method members

        /// <summary>
        /// Unlike the other travel-level Assign methods, this one also rejects a resource that has
        /// no value, throwing InvalidOperationException.
        /// </summary>
        public void AssignResource(ResourceInfo resource)
        {
            if (resource is null) throw new ArgumentNullException(nameof(resource));

            if (!resource.HasValue)
                throw new InvalidOperationException();

            // The travel's Id goes in as the source id; after the call the identity field holds
            // whatever instance UpdateResource hands back.
            identity.UpdateResource(resource, out identity, Id);
        }

        /// <summary>
        /// A resolved conflict records two events in order: when previous is Conflicted and value
        /// is not, the conflict event comes first, then the general change event. Every other case
        /// records only the general event.
        /// </summary>
        public void OnResourceChanged(ResourceInfo value, ResourceInfo previous, EntityId sourceId)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new TravelIdentityConflictedResourceChanged(this, previous, sourceId));
            }

            Record(new TravelIdentityResourceChanged(this, previous));
        }

        public void AssignIndirectPool(IndirectPoolInfo indirectPool)
        {
            if (indirectPool is null) throw new ArgumentNullException(nameof(indirectPool));

            identity.UpdateIndirectPool(indirectPool, out identity, Id);
        }

        /// <summary>
        /// Same two-event rule as OnResourceChanged, applied to indirect pools.
        /// </summary>
        public void OnIndirectPoolChanged(IndirectPoolInfo value, IndirectPoolInfo previous, EntityId sourceId)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new TravelIdentityConflictedIndirectPoolChanged(this, previous, sourceId));
            }

            Record(new TravelIdentityIndirectPoolChanged(this, previous));
        }

        public void AssignRateBand(RateBandInfo rateBand)
        {
            if (rateBand is null) throw new ArgumentNullException(nameof(rateBand));

            identity.UpdateRateBand(rateBand, out identity, Id);
        }

        /// <summary>
        /// Same two-event rule as OnResourceChanged, applied to rate bands.
        /// </summary>
        public void OnRateBandChanged(RateBandInfo value, RateBandInfo previous, EntityId sourceId)
        {
            if (previous.Conflicted && !value.Conflicted)
            {
                Record(new TravelIdentityConflictedRateBandChanged(this, previous, sourceId));
            }

            Record(new TravelIdentityRateBandChanged(this, previous));
        }

        public void AssignResourceField(ResourceFieldInfo resourceField)
        {
            if (resourceField is null) throw new ArgumentNullException(nameof(resourceField));

            identity.UpdateResourceField(resourceField, out identity, Id);
        }

        public void RemoveResourceField(EntityId definition)
        {
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            identity.RemoveResourceField(definition, out identity, Id);
        }


        /// <summary>
        /// A null value means the field was removed and a null previous means it was added. For
        /// example, value null with a conflicted previous records ConflictedRemoved and then
        /// Removed, while a new field with a null previous records only Added.
        /// </summary>
        public void OnResourceFieldChanged(ResourceFieldInfo value, ResourceFieldInfo previous, EntityId sourceId)
        {
            if (value == null && previous.Conflicted)
            {
                Record(new TravelIdentityConflictedResourceFieldRemoved(this, previous, sourceId));
            }
            else if (value != null && previous != null && previous.Conflicted)
            {
                Record(new TravelIdentityConflictedResourceFieldChanged(this, previous, sourceId));
            }


            if (value == null)
            {
                Record(new TravelIdentityResourceFieldRemoved(this, previous));
            }
            else if (previous == null)
            {
                Record(new TravelIdentityResourceFieldAdded(this, value));
            }
            else
            {
                Record(new TravelIdentityResourceFieldChanged(this, previous));
            }
        }

        public void AssignLocalField(LocalResourceFieldInfo localField)
        {
            if (localField is null) throw new ArgumentNullException(nameof(localField));

            identity.UpdateLocalField(localField, out identity, Id);
        }

        public void RemoveLocalResourceField(EntityId definition)
        {
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            identity.RemoveLocalResourceField(definition, out identity, Id);
        }

        /// <summary>
        /// Returns null when the travel identity holds no local field for the definition's Id;
        /// otherwise the definition turns the stored value into its typed value.
        /// </summary>
        public LocalResourceCustomFieldValue Resolve(LocalResourceCustomField definition)
        {
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            var field = identity.GetLocalField(definition.Id);

            if (field != null)
                return definition.GetValueBy(field.Value);

            return null;
        }

        public void OnLocalFieldChanged(LocalResourceFieldInfo value, LocalResourceFieldInfo previous, EntityId sourceId)
        {
        }

        /// <summary>
        /// Travels take no accounting calendar, so no event is recorded.
        /// </summary>
        public void OnAccountingCalendarChanged(AccountingCalendarInfo value, AccountingCalendarInfo previous)
        {
        }

        #endregion

        /// <summary>
        /// Compares through ResourceIdentity.Equals, so the outcome depends on how that type
        /// defines equality.
        /// </summary>
        public bool HasEqualIdentity(Travel other)
        {
            return identity.Equals(other.identity);
        }

        public int ExpensesCount => expenses.Count;

        /// <summary>
        /// Hands out the dictionary's Values collection itself, in the dictionary's enumeration
        /// order.
        /// </summary>
        public IEnumerable<TravelExpense> GetExpenses()
        {
            return expenses.Values;
        }

        /// <summary>
        /// Each new expense gets its own empty identity, registered with this travel. An id already
        /// present, including one repeated earlier in the same input, throws
        /// DuplicatedTravelExpenseException, and expenses added before it stay added.
        /// </summary>
        public void AddDefaultExpenseData(IEnumerable<TravelExpenseDefinition> addedExpenses)
        {
            foreach (var e in addedExpenses)
            {
                if (expenses.Keys.Contains(e.Id))
                    throw new DuplicatedTravelExpenseException(e.Id);

                var clone = ResourceIdentity.Factory.Create(ResourceInfo.Empty, IndirectPoolInfo.Empty, RateBandInfo.Empty, null, null, AccountingCalendarInfo.Empty);
                clone.Register(this);
                expenses.Add(e.Id, TravelExpense.Factory.Create(e.Id, clone));
            }
        }

        /// <summary>
        /// Ids that are not present are skipped, because Dictionary.Remove simply returns false for
        /// them.
        /// </summary>
        public void RemoveExpenseData(IEnumerable<EntityId> removedExpenses)
        {
            foreach (var e in removedExpenses)
            {
                expenses.Remove(e);
            }
        }

        /// <summary>
        /// Returns null for an unknown expense, whereas the expense-level methods below throw
        /// TravelExpenseNotFoundException.
        /// </summary>
        public ResourceIdentity GetExpenseIdentity(EntityId expense)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));

            if (!expenses.TryGetValue(expense, out var value))
            {
                return null;
            }
            return value.Identity;
        }

        #region Expense methods

        /// <summary>
        /// Every method in this region looks up the expense by id, throws
        /// TravelExpenseNotFoundException when it is absent, and forwards the change to that
        /// TravelExpense.
        /// </summary>
        public void AssignResource(EntityId expense, ResourceInfo resource)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));
            if (resource is null) throw new ArgumentNullException(nameof(resource));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.Update(resource);
        }

        public void AssignIndirectPool(EntityId expense, IndirectPoolInfo indirectPool)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));
            if (indirectPool is null) throw new ArgumentNullException(nameof(indirectPool));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.Update(indirectPool);
        }

        public void AssignRateBand(EntityId expense, RateBandInfo rateBand)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));
            if (rateBand is null) throw new ArgumentNullException(nameof(rateBand));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.Update(rateBand);
        }

        /// <summary>
        /// Only the expense id is checked for null here; resourceField goes to the expense as
        /// given.
        /// </summary>
        public void AssignResourceField(EntityId expense, ResourceFieldInfo resourceField)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.Update(resourceField);
        }

        public void RemoveResourceField(EntityId expense, EntityId definition)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.RemoveResourceField(definition);
        }

        public void AssignLocalField(EntityId expense, LocalResourceFieldInfo localField)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.Update(localField);
        }

        public void RemoveLocalResourceField(EntityId expense, EntityId definition)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            value.RemoveLocalField(definition);
        }

        /// <summary>
        /// Looks first at the expense's own local field and falls back to the travel-level Resolve.
        /// For example, if the expense lacks the field but the travel has it, the travel's value is
        /// returned; if neither has it, the result is null.
        /// </summary>
        public LocalResourceCustomFieldValue Resolve(EntityId expense, LocalResourceCustomField definition)
        {
            if (expense is null) throw new ArgumentNullException(nameof(expense));
            if (definition is null) throw new ArgumentNullException(nameof(definition));

            if (!expenses.TryGetValue(expense, out var value))
            {
                throw new TravelExpenseNotFoundException(expense);
            }
            var field = value.Identity.GetLocalField(definition.Id);

            if (field != null)
                return definition.GetValueBy(field.Value);

            return Resolve(definition);
        }

        #endregion

        public DateTime Timestamp => timestamp;

        /// <summary>
        /// Value objects are flattened to their Value or to their own snapshots, and expense
        /// snapshots are appended in the dictionary's enumeration order.
        /// </summary>
        public TravelSnapshot GetSnapshot()
        {
            var snapshot = new TravelSnapshot
            {
                Id = Id.Value,
                Proposal = proposal.Value,
                ProposalBreakdownStructure = proposalBreakdownStructure.Value,
                Name = name.Value,
                Destination = destination.GetSnapshot(),
                Identity = identity.GetSnapshot(),
                Timestamp = timestamp
            };

            foreach (var e in expenses.Values)
            {
                var esnap = e.GetSnapshot();
                snapshot.Expenses.Add(esnap);
            }

            return snapshot;
        }

        public static class Factory
        {
            /// <summary>
            /// Records TravelCreated only after the constructor has validated the input and
            /// registered the travel with the identities.
            /// </summary>
            public static Travel Create(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure,
                StandardName name, DestinationInfo destination, ResourceIdentity resourceIdentity, IEnumerable<TravelExpense> expenses)
            {
                var entity = new Travel(id, proposal, proposalBreakdownStructure, name, destination, resourceIdentity, expenses);

                entity.Record(new TravelCreated(entity));

                return entity;
            }

            /// <summary>
            /// Rebuilds a travel without recording any event, so loading stored state does not look
            /// like a new change.
            /// </summary>
            public static Travel CreateFrom(TravelSnapshot snapshot)
            {
                if (snapshot is null) throw new ArgumentNullException(nameof(snapshot));

                var destination = DestinationInfo.CreateFrom(snapshot.Destination);
                var identity = ResourceIdentity.Factory.CreateFrom(snapshot.Identity);
                // Select is lazy; the expenses are built only when the constructor's ToDictionary
                // enumerates them.
                var expenses = snapshot.Expenses.Select(e => TravelExpense.Factory.CreateFrom(e));

                // The object initializer runs after the constructor, so the stored timestamp
                // replaces the UtcNow value set there.
                return new Travel(snapshot.Id, snapshot.Proposal,
                        snapshot.ProposalBreakdownStructure,
                        snapshot.Name, destination, identity, expenses) { timestamp = snapshot.Timestamp };
            }

            /// <summary>
            /// Builds the travel like Create but records TravelImported, and the timestamp stays at
            /// construction time.
            /// </summary>
            public static Travel Import(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure, StandardName name, DestinationInfo destination, ResourceIdentity identity, IEnumerable<TravelExpense> expenses)
            {
                Travel entity = new Travel(id, proposal, proposalBreakdownStructure, name, destination, identity, expenses);

                entity.Record(new TravelImported(entity));

                return entity;
            }

            /// <summary>
            /// The source supplies only the timestamp and the source side of the TravelCopied
            /// event; every other value comes from the parameters.
            /// </summary>
            public static Travel CopyFrom(Travel source, EntityId id, EntityId proposal, EntityId proposalBreakdownStructure, StandardName name, DestinationInfo destination, ResourceIdentity identity, IEnumerable<TravelExpense> expenses)
            {
                if (source is null) throw new ArgumentNullException(nameof(source));

                Travel entity = new Travel(id, proposal, proposalBreakdownStructure, name, destination, identity, expenses);
                entity.timestamp = source.Timestamp;

                entity.Record(new TravelCopied(source, entity));

                return entity;
            }
        }
    }
}
