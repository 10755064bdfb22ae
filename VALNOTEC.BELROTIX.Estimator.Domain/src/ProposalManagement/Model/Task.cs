/*
 * Models one task of a proposal as an aggregate root: its proposal, its breakdown-structure node,
 * name, description, duration (value, offset and constraint), quantity, fee and custom field
 * values keyed by definition id. Each mutator returns early when nothing would change; otherwise
 * it updates state, in some cases records a domain event through Record, and calls RaiseOnChanged.
 * Constraint changes go through one of two nested strategies, picked by whether the proposal has a
 * period. The nested Factory builds tasks four ways: as new with TaskCreated, rehydrated from a
 * snapshot or imported with no event, and copied with TaskCopied. GetSnapshot flattens state into
 * the TaskSnapshot form that CreateFrom reads back.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Exposes its identity to tagging through the explicitly implemented ITaggableSource.Id.
    /// </summary>
    public sealed class Task : AggregateRoot, ITaggableSource
    {
        private EntityId proposal;
        private EntityId proposalBreakdownStructure;
        private StandardName name;
        private StandardText description;
        private Duration duration;
        private int quantity;
        private double? fee;
        /// <summary>
        /// Holds at most one value per custom field definition, because the key is the definition
        /// id.
        /// </summary>
        private IDictionary<EntityId, TaskCustomFieldValue> taskCustomFieldValues;

        /// <summary>
        /// Private, so tasks are only built through Factory, which decides whether an event is
        /// recorded. Proposal, breakdown node, name and duration must be non-null; id and
        /// description are not checked here.
        /// </summary>
        private Task(EntityId id, EntityId proposal, EntityId proposalBreakdownStructure, StandardName name, Duration duration, IEnumerable<TaskCustomFieldValue> taskCustomFieldValues)
            : base(id)
        {
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));
            if (proposalBreakdownStructure == null) throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (duration == null) throw new ArgumentNullException(nameof(duration));

            this.proposal = proposal;
            this.proposalBreakdownStructure = proposalBreakdownStructure;
            this.name = name;
            this.duration = duration;
            // Reassigns the parameter, not the field, so a null sequence is treated as empty
            // before the loop below.
            taskCustomFieldValues = taskCustomFieldValues ?? Enumerable.Empty<TaskCustomFieldValue>();
            this.taskCustomFieldValues = new Dictionary<EntityId, TaskCustomFieldValue>();
            foreach (var fieldValue in taskCustomFieldValues)
            {
                // Dictionary.Add throws ArgumentException if two incoming values share the same
                // Definition, so duplicate definitions fail construction.
                this.taskCustomFieldValues.Add(fieldValue.Definition, fieldValue);
            }
        }

        public EntityId Proposal => proposal;
        public EntityId ProposalBreakdownStructure => proposalBreakdownStructure;
        /// <summary>
        /// Moving to the node the task already sits in returns before recording, so no TaskMoved
        /// event or change notification is raised. The target is not null-checked.
        /// </summary>
        public void Move(EntityId targetPBS)
        {
            if (proposalBreakdownStructure == targetPBS) return;

            var previousPBS = proposalBreakdownStructure;
            proposalBreakdownStructure = targetPBS;

            // The event carries both the new and the previous node, so handlers can update both
            // sides of the move.
            Record(new TaskMoved(this, targetPBS, previousPBS));
            RaiseOnChanged();
        }

        public StandardName Name => name;
        public void Rename(StandardName newName)
        {
            if (newName == null) throw new ArgumentNullException(nameof(newName));
            // Returns early when == reports the names equal, so renaming to the same name records
            // nothing.
            if (name == newName) return;

            var previousName = name;
            name = newName;

            // Only the previous name is passed, because the event also receives the task, which
            // already holds the new name.
            Record(new TaskRenamed(this, previousName));

            RaiseOnChanged();
        }

        public StandardText Description => description;
        /// <summary>
        /// A null description is accepted and clears the value. This overload records no domain
        /// event, only the change notification.
        /// </summary>
        public void Update(StandardText newDescription)
        {
            if (description == newDescription) return;

            description = newDescription;

            RaiseOnChanged();
        }

        public Duration Duration => duration;

        /// <summary>
        /// Builds the adjustment for the event from the requested value and offset, then replaces
        /// the stored duration via Duration.Update.
        /// </summary>
        public void Update(DurationValue duration, DurationOffset offset)
        {
            if (duration == null) throw new ArgumentNullException(nameof(duration));
            if (offset == null) throw new ArgumentNullException(nameof(offset));

            // Must run before this.duration is replaced, because the delta is the new offset minus
            // the current one. For example, a current offset of 2 and a requested offset of 5 give
            // a delta of 3.
            var delta = new DeltaAdjustment((int)offset - (int)this.duration.Offset);
            var adjustment = new DurationAdjustment(delta, (DurationValue)duration.Value, offset);

            // The previous duration is kept so TaskDurationChanged can report what the duration
            // was before the update.
            var previous = this.duration;
            this.duration = this.duration.Update(duration, offset);
            OnDurationChanged(adjustment, previous);

            RaiseOnChanged();
        }

        /// <summary>
        /// Replaces the whole duration and records TaskPeriodChanged with the periods the caller
        /// supplies. Unlike the other mutators it does not call RaiseOnChanged, and it does nothing
        /// when the duration is unchanged.
        /// </summary>
        public void FlexShift(Duration duration, Period previous, Period current)
        {
            if (this.duration == duration) return;

            this.duration = duration;
            OnPeriodChanged(previous, current);
        }

        /// <summary>
        /// Applies a new constraint coming from the owning proposal. The proposal must be the one
        /// this task belongs to, and the constraint may not be shorter than the task's duration
        /// value.
        /// </summary>
        public void OnConstraintChanged(Proposal proposal, DurationAdjustment adjustment)
        {
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));
            if (adjustment == null) throw new ArgumentNullException(nameof(adjustment));
            if (Proposal != proposal.Id) throw new InvalidOperationException("Invalid Task or Proposal");
            // The comparison is on int values. A duration of 10 with an adjustment of 8 throws,
            // while 10 against 10 or 12 passes.
            if ((int)duration.Value > (int)adjustment.Value)
            {
                throw new InvalidOperationException($"Invalid Constraint: {adjustment.Value.Value} for Task Duration: {duration.Value.Value}");
            }

            // The strategy is chosen on each call, so a proposal that gains or loses a period
            // switches behavior immediately.
            GetConstratintAdjustmentStrategyFor(proposal).Update(this, adjustment);

            RaiseOnChanged();
        }

        /// <summary>
        /// Public so other code can record a duration change through this task. It only records the
        /// event; state is left unchanged.
        /// </summary>
        public void OnDurationChanged(DurationAdjustment adjustment, Duration previous)
        {
            Record(new TaskDurationChanged(this, adjustment, previous));
        }

        /// <summary>
        /// A proposal with a period shifts the offset along with the constraint. Without a period,
        /// only the constraint moves.
        /// </summary>
        private static IConstraintAdjustmentStrategy GetConstratintAdjustmentStrategyFor(Proposal proposal)
        {
            if (proposal.HasPeriod)
            {
                return new ConstraintPeriodAdjustmentStrategy();
            }
            return new ConstraintDurationAdjustmentStrategy();
        }

        /// <summary>
        /// Used when the proposal has no period. Any nonzero delta or offset is rejected, and value
        /// and offset are kept while the constraint is set to the adjustment's value.
        /// </summary>
        private sealed class ConstraintDurationAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(Task task, DurationAdjustment adjustment)
            {
                if (adjustment.Delta != 0) throw new InvalidOperationException($"Invalid Delta:{adjustment.Delta.Value}");
                if (adjustment.Offset != 0) throw new InvalidOperationException($"Invalid Offset: {adjustment.Offset.Value}");

                task.duration = task.duration.Update(new DurationConstraint((int)adjustment.Value));
            }
        }

        /// <summary>
        /// Used when the proposal has a period. Keeps the duration value, sets the constraint to
        /// the adjustment's value, and moves the offset by DeltaAdjustment.Negate of the delta. If
        /// that gives -3 for a delta of 3, an offset of 4 becomes 1.
        /// </summary>
        private sealed class ConstraintPeriodAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(Task task, DurationAdjustment adjustment)
            {
                // The new offset is built from the current offset, so it must be read before
                // task.duration is replaced on the next line.
                var offset = (int)task.duration.Offset + (int)DeltaAdjustment.Negate(adjustment.Delta);
                task.duration = new Duration(task.duration.Value, new DurationOffset(offset), new DurationConstraint((int)adjustment.Value));
            }
        }

        private interface IConstraintAdjustmentStrategy
        {
            void Update(Task task, DurationAdjustment adjustment);
        }

        public int Quantity => quantity;
        /// <summary>
        /// Any int is accepted, including zero or negative values. No event is recorded, only the
        /// change notification.
        /// </summary>
        public void Update(int value)
        {
            if (quantity == value) return;

            quantity = value;

            RaiseOnChanged();
        }

        public double? Fee => fee;
        public void Update(double? value)
        {
            // Compares as nullable doubles, so setting null on a task whose fee is already null
            // returns early.
            if (fee == value) return;

            fee = value;

            RaiseOnChanged();
        }

        /// <summary>
        /// Records TaskPeriodChanged without touching state. FlexShift calls it after replacing the
        /// duration.
        /// </summary>
        public void OnPeriodChanged(Period previous, Period period)
        {
            Record(new TaskPeriodChanged(this, previous, period));
        }

        /// <summary>
        /// Returns null when the task has no value for this definition. The definition must belong
        /// to the same proposal and be a Text (list value) field.
        /// </summary>
        public TaskCustomFieldDefinitionListValue GetText(TaskCustomFieldDefinition definition)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            // The definition's proposal must equal this task's proposal, so definitions from
            // another proposal are rejected before the lookup.
            if (definition.Proposal != proposal) throw new ArgumentException("Definition's Proposal Id mismatch.");
            if (definition.DataType != TaskCustomFieldDataType.Text) throw new InvalidOperationException("Invalid Data Type.");

            // The stored value holds only a list-value id. The definition resolves that id to its
            // list entry.
            if (!taskCustomFieldValues.TryGetValue(definition.Id, out var value)) return null;
            return definition.GetValueBy(value.ListValue);
        }

        public DateTime? GetDate(TaskCustomFieldDefinition definition)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (definition.Proposal != proposal) throw new ArgumentException("Definition's Proposal Id mismatch.");
            if (definition.DataType != TaskCustomFieldDataType.Date) throw new InvalidOperationException("Invalid Data Type.");

            // For DateTime? the default is null, so a missing value reads as no date.
            if (!taskCustomFieldValues.TryGetValue(definition.Id, out var value)) return default;
            return value.Date.Value;
        }

        /// <summary>
        /// Adds a value when the task has none for this definition, replaces it when the list id
        /// differs, and otherwise returns without raising a change.
        /// </summary>
        public void SetText(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue listValue)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (listValue == null) throw new ArgumentNullException(nameof(listValue));
            if (definition.Proposal != proposal) throw new ArgumentException("Definition's Proposal Id mismatch.");

            if (!taskCustomFieldValues.TryGetValue(definition.Id, out var value))
            {
                taskCustomFieldValues.Add(definition.Id, new TaskCustomFieldValue(definition.Id, listValue.Id));

                RaiseOnChanged();
                return;
            }

            if (value.ListValue == listValue.Id) return;

            // Stores whatever value.Update returns back under the same key, so the entry is
            // replaced rather than changed in place.
            this.taskCustomFieldValues[definition.Id] = value.Update(listValue.Id);

            RaiseOnChanged();
        }

        /// <summary>
        /// Follows the same add, replace or no-op pattern as SetText, but for a date.
        /// </summary>
        public void SetDate(TaskCustomFieldDefinition definition, DateTime date)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (definition.Proposal != proposal) throw new ArgumentException("Definition's Proposal Id mismatch.");

            if (!taskCustomFieldValues.TryGetValue(definition.Id, out var value))
            {
                taskCustomFieldValues.Add(definition.Id, new TaskCustomFieldValue(definition.Id, date));

                RaiseOnChanged();
                return;
            }

            // An equal date returns before anything is stored or raised.
            if (value.Date == date) return;

            this.taskCustomFieldValues[definition.Id] = value.Update(date);
            
            RaiseOnChanged();
        }

        /// <summary>
        /// Checks only for null, not the definition's proposal. RaiseOnChanged is called even when
        /// no value existed, because the result of Dictionary.Remove is not checked.
        /// </summary>
        public void Remove(TaskCustomFieldDefinition definition)
        {
            if (definition == null) throw new ArgumentNullException(nameof(definition));

            taskCustomFieldValues.Remove(definition.Id);

            RaiseOnChanged();
        }

        public IEnumerable<TaskCustomFieldValue> GetValues()
        {
            // Returns the dictionary's live Values collection, so later changes to the task show
            // through it.
            return taskCustomFieldValues.Values;
        }

        /// <summary>
        /// Flattens value objects to primitive fields. A null description becomes null, and the
        /// duration's value, offset and constraint are each cast to int.
        /// </summary>
        public TaskSnapshot GetSnapshot()
        {
            var snapshot = new TaskSnapshot();
            snapshot.Id = id;
            snapshot.Proposal = proposal;
            snapshot.ProposalBreakdownStructure = proposalBreakdownStructure;
            snapshot.Name = name;
            snapshot.Description = description?.Value;
            snapshot.Duration = new TaskSnapshot.DurationSnapshot();
            snapshot.Duration.Duration = (int)duration.Value;
            snapshot.Duration.Offset = (int)duration.Offset;
            snapshot.Duration.Constraint = (int)duration.Constraint;
            snapshot.Quantity = quantity;
            snapshot.Fee = fee;

            foreach (var value in taskCustomFieldValues.Values)
            {
                // Each custom value contributes its own snapshot, in the dictionary's enumeration
                // order.
                snapshot.TaskCustomFieldValues.Add(value.GetSnapshot());
            }

            return snapshot;
        }

        #region ITaggableSource

        /// <summary>
        /// Explicit implementation, so the member is only reachable through an ITaggableSource
        /// reference.
        /// </summary>
        EntityId ITaggableSource.Id => base.Id;

        #endregion

        /// <summary>
        /// Groups every way a Task is built. Only Create, CopyFrom and CreateCopyDomainEvent record
        /// an event.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Checks name and duration up front and relies on the constructor for the proposal and
            /// breakdown node. TaskCreated is recorded once the task is fully built.
            /// </summary>
            public static Task Create(
                EntityId id,
                EntityId proposal,
                EntityId porposalBreakdownStructure,
                StandardName name,
                Duration duration,
                IEnumerable<TaskCustomFieldValue> fieldValues = null)
            {
                if (name == null) throw new ArgumentNullException(nameof(name));
                if (duration == null) throw new ArgumentNullException(nameof(duration));

                fieldValues = fieldValues ?? Enumerable.Empty<TaskCustomFieldValue>();

                var task = new Task(id,
                    proposal,
                    porposalBreakdownStructure,
                    name,
                    duration,
                    fieldValues);

                task.Record(new TaskCreated(task));

                return task;
            }

            /// <summary>
            /// Rehydrates without recording any event. Each value snapshot with a ListValue becomes
            /// a list value, and any other becomes a date value. A snapshot with neither makes
            /// Date.Value throw InvalidOperationException.
            /// </summary>
            public static Task CreateFrom(TaskSnapshot snapshot)
            {
                var values = new List<TaskCustomFieldValue>();
                foreach (var valueSnapshot in snapshot.TaskCustomFieldValues)
                {
                    if (valueSnapshot.ListValue.HasValue)
                    {
                        values.Add(new TaskCustomFieldValue(valueSnapshot.Definition,
                            valueSnapshot.ListValue.Value));
                    }
                    else
                    {
                        values.Add(new TaskCustomFieldValue(valueSnapshot.Definition,
                            valueSnapshot.Date.Value));
                    }
                }

                // Checked only after the field values are converted, so a failure here still
                // happens before any Task exists.
                if (snapshot.Duration == null) throw new ArgumentNullException(nameof(snapshot.Duration));

                var constraint = new DurationConstraint(snapshot.Duration.Constraint);
                var duration = new Duration(
                    snapshot.Duration.Duration,
                    snapshot.Duration.Offset,
                    constraint);

                // Description, quantity and fee are set through an object initializer after the
                // constructor, because the constructor does not take them.
                return new Task(snapshot.Id,
                    snapshot.Proposal,
                    snapshot.ProposalBreakdownStructure,
                    snapshot.Name,
                    duration,
                    values)
                {
                    description = snapshot.Description,
                    quantity = snapshot.Quantity,
                    fee = snapshot.Fee,
                };
            }

            /// <summary>
            /// Builds the task the same way as Create but records no TaskCreated, so imported tasks
            /// raise no creation event.
            /// </summary>
            public static Task Import(
                EntityId id,
                EntityId proposal,
                EntityId porposalBreakdownStructure,
                StandardName name,
                Duration duration,
                IEnumerable<TaskCustomFieldValue> fieldValues)
            {
                if (name == null) throw new ArgumentNullException(nameof(name));
                if (duration == null) throw new ArgumentNullException(nameof(duration));

                fieldValues = fieldValues ?? Enumerable.Empty<TaskCustomFieldValue>();

                var task = new Task(id,
                    proposal,
                    porposalBreakdownStructure,
                    name,
                    duration,
                    fieldValues);

                return task;
            }

            /// <summary>
            /// Takes the source's duration, description, quantity and fee. The id, proposal, node,
            /// name and field values come from the caller, not the source. TaskCopied links source
            /// and copy.
            /// </summary>
            public static Task CopyFrom(
                Task source,
                EntityId id,
                EntityId proposal,
                EntityId pbs,
                StandardName name,
                IEnumerable<TaskCustomFieldValue> values)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));

                // The source's Duration object is passed as is, so the copy holds the same
                // reference as the source.
                var task = new Task(id, proposal, pbs, name, source.duration, values)
                {
                    description = source.Description,
                    quantity = source.Quantity,
                    fee = source.Fee
                };

                task.Record(new TaskCopied(source, task));

                return task;
            }

            /// <summary>
            /// Builds two minimal tasks from a CopyResult, each with a fixed duration and no field
            /// values, only so that TaskCopied can be recorded. The event is recorded on the
            /// returned target task.
            /// </summary>
            public static Task CreateCopyDomainEvent(EntityId sourceProposal, EntityId targetProposal, CopyResult result)
            {
                if (sourceProposal == null) throw new ArgumentNullException(nameof(sourceProposal));
                if (targetProposal == null) throw new ArgumentNullException(nameof(targetProposal));
                if (result == null) throw new ArgumentNullException(nameof(result));

                // The parent id is converted to EntityId only when present. Otherwise null is
                // passed through to the constructor.
                var source = new Task(result.OldId,
                    sourceProposal,
                    result.OldParentId.HasValue ? (EntityId)result.OldParentId.Value : null,
                    result.OldName,
                    new Duration(new DurationValue(1), new DurationConstraint(1)),
                    null);
                
                var target = new Task(result.NewId,
                    targetProposal,
                    result.NewParentId.HasValue ? (EntityId)result.NewParentId.Value : null,
                    result.NewName,
                    new Duration(new DurationValue(1), new DurationConstraint(1)),
                    null);

                // Recorded only on the target, so publishing the target's events emits the copy
                // notification once.
                target.Record(new TaskCopied(source, target));

                return target;
            }
        }
    }
}
