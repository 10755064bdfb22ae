/*
 * Models one resource's estimate for a task within a proposal breakdown structure and alias.
 * Amounts are held either as a spread (amount, curve, method and duration) or, when the method is
 * None, as discrete values keyed by position. The Factory builds estimates from arguments, from a
 * persisted snapshot, or as a copy, and GetSnapshot writes the same state back out. Most mutators
 * first refuse to run while the spread's curve is conflicted. Most mutators also check the spread
 * method, and some then call RaiseOnChanged or record domain events. Task constraint changes are
 * handed to one of two private strategies, chosen by whether the proposal has a period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Aggregate root that also serves as an ISpreadContainer, so spread-related code can work on
    /// it through that interface.
    /// </summary>
    public sealed class ResourceEstimate : AggregateRoot, ISpreadContainer
    {
        /// <summary>
        /// Every path here ends in the private constructor, so its null checks on the breakdown
        /// structure, task, alias and spread apply to all creation routes.
        /// </summary>
        public static class Factory
        {
            public static ResourceEstimate Create(
                EntityId id,
                EntityId proposalBreakdownStructure,
                EntityId task,
                EntityId alias,
                bool equivalentHeads,
                SpreadInfo spread,
                params SpreadValue[] values)
            {
                return new ResourceEstimate(id, proposalBreakdownStructure, task, alias, equivalentHeads, spread, values);
            }

            /// <summary>
            /// Rehydrates a persisted estimate: ids are cast from the snapshot, the spread is
            /// rebuilt through SpreadInfo.Factory, and discrete values come from the snapshot's
            /// position-to-value dictionary.
            /// </summary>
            public static ResourceEstimate CreateFrom(ResourceEstimateSnapshot snapshot)
            {
                if (snapshot is null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                var spread = SpreadInfo.Factory.CreateFrom(snapshot.Spread);

                // The fee is set in an object initializer because the constructor has no fee
                // parameter; without it a loaded estimate would always have a null fee.
                var estimate = new ResourceEstimate(
                    (EntityId) snapshot.Id,
                    (EntityId) snapshot.ProposalBreakdownStructure,
                    (EntityId) snapshot.Task,
                    (EntityId) snapshot.Alias,
                    snapshot.EquivalentHeads,
                    spread,
                    GetDiscreteValuesFrom(snapshot))
                {
                    fee = snapshot.Fee
                };

                return estimate;
            }

            public static ResourceEstimate Import(
                EntityId id,
                EntityId proposalBreakdownStructure,
                EntityId task,
                EntityId alias,
                bool equivalentHeads,
                SpreadInfo spread,
                IEnumerable<SpreadValue> values)
            {
                return new ResourceEstimate(id, proposalBreakdownStructure, task, alias,
                    equivalentHeads,
                    spread, values);
            }

            /// <summary>
            /// Lazy iterator; its pairs are only read when the DiscreteCollection constructor
            /// enumerates them, so a null DiscreteValues dictionary surfaces there.
            /// </summary>
            private static IEnumerable<SpreadValue> GetDiscreteValuesFrom(ResourceEstimateSnapshot snapshot)
            {
                foreach (var pair in snapshot.DiscreteValues)
                {
                    yield return new SpreadValue(pair.Key, pair.Value);
                }
            }

            /// <summary>
            /// Each optional id that is null falls back to the source's value, so CopyFrom(src,
            /// newId, spread) keeps the source's structure, task and alias. Heads flag, discrete
            /// values and fee come from the source, but the spread is always the given
            /// targetSpread.
            /// </summary>
            public static ResourceEstimate CopyFrom(
                ResourceEstimate source,
                EntityId id,
                SpreadInfo targetSpread,
                EntityId alias = null,
                EntityId task = null,
                EntityId pbs = null)
            {
                return new ResourceEstimate(id,
                    pbs ?? source.ProposalBreakdownStructure,
                    task ?? source.Task,
                    alias ?? source.Alias,
                    source.equivalentHeads,
                    targetSpread,
                    source.discreteValues)
                {
                    fee = source.Fee
                };
            }
        }

        private readonly EntityId proposalBreakdownStructure;

        private readonly EntityId task;

        /// <summary>
        /// Not readonly, unlike the structure and task ids, because Move reassigns it.
        /// </summary>
        private EntityId alias;

        private SpreadInfo spread;

        /// <summary>
        /// Holds per-position values used with the None method. Assign, AssignLoadMethod and the
        /// three-argument SetAmount clear it, and AssignNoneMethod replaces it.
        /// </summary>
        private DiscreteCollection discreteValues;

        private bool equivalentHeads;

        /// <summary>
        /// Nullable; a null fee is a normal state and round-trips through snapshots and CopyFrom
        /// unchanged.
        /// </summary>
        private double? fee;

        /// <summary>
        /// The id is passed to the base class unchecked here, and equivalentHeads needs no check.
        /// The values are wrapped in a new DiscreteCollection.
        /// </summary>
        private ResourceEstimate(
            EntityId id,
            EntityId proposalBreakdownStructure,
            EntityId task,
            EntityId alias,
            bool equivalentHeads,
            SpreadInfo spread,
            IEnumerable<SpreadValue> values) : base(id)
        {
            if (proposalBreakdownStructure is null)
            {
                throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            }

            if (task is null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (alias is null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            if (spread is null)
            {
                throw new ArgumentNullException(nameof(spread));
            }

            this.proposalBreakdownStructure = proposalBreakdownStructure;
            this.task = task;
            this.alias = alias;
            this.equivalentHeads = equivalentHeads;
            this.spread = spread;
            discreteValues = new DiscreteCollection(values);
        }

        public EntityId ProposalBreakdownStructure => proposalBreakdownStructure;

        public EntityId Task => task;

        public EntityId Alias => alias;

        /// <summary>
        /// Returns without notifying when the alias is unchanged, so RaiseOnChanged runs only for a
        /// real move.
        /// </summary>
        public void Move(EntityId targetAlias)
        {
            if (alias == targetAlias)
            {
                return;
            }

            alias = targetAlias;
            RaiseOnChanged();
        }

        public ISpreadInfo Info => spread;

        public bool HasConflictedValues => spread.IsCurveConflicted;

        public bool IsEquivalentHeads => equivalentHeads;

        /// <summary>
        /// The conflict check comes before the equality check, so even a call that would change
        /// nothing throws while the curve is conflicted.
        /// </summary>
        public void UpdateEquivalentHeads(bool useHeads)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (equivalentHeads == useHeads)
            {
                return;
            }

            equivalentHeads = useHeads;

            RaiseOnChanged();
        }

        public bool HasCurve => spread.Curve.HasValue;

        public CurveInfo Curve => spread.Curve;

        public SpreadMethod Method => spread.Method;

        /// <summary>
        /// Switches to a curve-based method, rejecting Load and None, which have their own Assign
        /// methods. Discrete values are cleared. This method does not call RaiseOnChanged.
        /// </summary>
        public void Assign(CurveInfo curve, SpreadMethod method)
        {
            if (method == SpreadMethod.Load || method == SpreadMethod.None)
            {
                throw new ArgumentException("Invalid method");
            }

            // An event carrying the old curve is recorded only when a conflicted curve is replaced
            // by a non-conflicted one. Replacing one conflicted curve with another records
            // nothing.
            if (spread.IsCurveConflicted && !curve.Conflicted)
            {
                Record(new ResourceEstimateConflictedCurveChanged(this, spread.Curve));
            }

            spread = spread.Update(curve, method);

            discreteValues.Clear();
        }

        /// <summary>
        /// Converts a curve-based estimate to the None method. It is only allowed while no discrete
        /// values exist, and it records the conflicted-curve event whenever the old curve was
        /// conflicted.
        /// </summary>
        public void AssignNoneMethod(IEnumerable<SpreadValue> values, int offset)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (spread.Method == SpreadMethod.None)
            {
                throw new InvalidOperationException("Has none method");
            }

            if (discreteValues.Count > 0)
            {
                throw new InvalidOperationException("Contains discrete values");
            }

            if (spread.IsCurveConflicted)
            {
                Record(new ResourceEstimateConflictedCurveChanged(this, spread.Curve));
            }

            spread = spread.UpdateToNoneMethod();
            discreteValues = new DiscreteCollection(values);
            // Runs after the spread update, so the positions are shifted by offset and bounded by
            // the duration of the None-method spread, not the previous one.
            discreteValues.AdjustPositions(offset, Duration.Value.Value);
        }

        /// <summary>
        /// Same preconditions and event as AssignNoneMethod, but the values are stored at their
        /// given positions with no offset or duration adjustment.
        /// </summary>
        public void AssignAnnualNoneMethod(IEnumerable<SpreadValue> values)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            if (spread.Method == SpreadMethod.None)
            {
                throw new InvalidOperationException("Has none method");
            }

            if (discreteValues.Count > 0)
            {
                throw new InvalidOperationException("Contains discrete values");
            }

            if (spread.IsCurveConflicted)
            {
                Record(new ResourceEstimateConflictedCurveChanged(this, spread.Curve));
            }

            spread = spread.UpdateToNoneMethod();
            discreteValues = new DiscreteCollection(values);
        }

        /// <summary>
        /// A no-op when the method is already Load. Otherwise any conflicted curve is reported
        /// before the switch, and discrete values are dropped.
        /// </summary>
        public void AssignLoadMethod()
        {
            if (spread.Method == SpreadMethod.Load)
            {
                return;
            }

            if (spread.IsCurveConflicted)
            {
                Record(new ResourceEstimateConflictedCurveChanged(this, spread.Curve));
            }

            spread = spread.UpdateToLoadMethod();
            discreteValues.Clear();
        }

        public double Amount => spread.Amount;

        /// <summary>
        /// Only valid for curve or Load methods, since None estimates hold their amount in discrete
        /// values. An equal amount returns before RaiseOnChanged.
        /// </summary>
        public void SetAmount(double amount)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (spread.Method == SpreadMethod.None)
            {
                throw new ArgumentException("Invalid amount for method = none");
            }

            if (spread.Amount == amount)
            {
                return;
            }

            spread = spread.Update(amount);

            RaiseOnChanged();
        }

        /// <summary>
        /// Unlike the one-argument overload, it does not check for a conflicted curve. It returns
        /// early only when amount, curve and method all match the current ones.
        /// </summary>
        public void SetAmount(double amount, CurveInfo info, SpreadMethod method)
        {
            if (method == SpreadMethod.Load || method == SpreadMethod.None)
            {
                throw new ArgumentException("Invalid method");
            }

            if (spread.Amount == amount && info == Curve && method == Method)
            {
                return;
            }

            spread = spread.Update(amount, info, method);
            // Changing to a curve method makes any per-position values obsolete, so they are
            // cleared before notifying.
            discreteValues.Clear();
            RaiseOnChanged();
        }

        public Duration Duration => spread.Duration;

        /// <summary>
        /// Validation runs in a fixed order: conflict, nulls, method, then the fit inside the task
        /// constraint. With a constraint of 10, a duration of 6 at offset 3 fits (9), but 8 at
        /// offset 3 (11) throws. No RaiseOnChanged follows the update.
        /// </summary>
        public void Update(DurationValue duration, DurationOffset offset)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (duration is null)
            {
                throw new ArgumentNullException(nameof(duration));
            }

            if (offset is null)
            {
                throw new ArgumentNullException(nameof(offset));
            }

            if (Method == SpreadMethod.None)
            {
                throw new InvalidOperationException("Cannot change duration for None spread method");
            }

            if (duration.Value + offset.Value > Duration.Constraint.Value)
            {
                throw new ResourceEstimateDurationOutsideOfTaskDurationException(this, duration, offset,
                    Duration.Constraint);
            }

            // The unchanged case is only detected after validation, so invalid input throws even
            // when it equals the current duration.
            if (Duration.Value == duration && Duration.Offset == offset)
            {
                return;
            }

            spread = spread.Update(new Duration(duration, offset, Duration.Constraint));
        }

        /// <summary>
        /// Applies a task constraint change to this estimate. The info must be for this estimate's
        /// task. RaiseOnChanged is called after the strategy even if the strategy returned early
        /// without changing anything.
        /// </summary>
        public void OnConstraintChanged(TaskConstraintInfo info, DurationAdjustment adjustment)
        {
            if (info is null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (adjustment is null)
            {
                throw new ArgumentNullException(nameof(adjustment));
            }

            if (task != info.Task.Id)
            {
                throw new ArgumentException(nameof(info));
            }

            var strategy = GetConstraintAdjustmentStrategyFor(info);
            strategy.Update(this, adjustment);

            RaiseOnChanged();
        }

        /// <summary>
        /// Lets OnConstraintChanged pick an adjustment rule without branching on proposal type
        /// inside the update logic.
        /// </summary>
        private interface IConstraintAdjustmentStrategy
        {
            void Update(ResourceEstimate estimate, DurationAdjustment adjustment);
        }

        /// <summary>
        /// Used when the proposal has a period: the task window may shift, so the estimate's offset
        /// moves opposite to the adjustment delta to keep its place.
        /// </summary>
        private sealed class ConstraintPeriodAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(ResourceEstimate estimate, DurationAdjustment adjustment)
            {
                var constraint = new DurationConstraint((int) adjustment.Value);
                var spread = estimate.spread;

                if (estimate.Method != SpreadMethod.None)
                {
                    var current = estimate.Duration;
                    // A constraint shorter than the current duration cannot be absorbed, so the
                    // estimate refuses rather than trimming itself.
                    if ((int) current.Value > (int) constraint)
                    {
                        throw new InvalidOperationException("New constraint is shorter than current duration");
                    }

                    // Only an unchanged constraint with a zero delta is a no-op; a pure shift with
                    // the same length still updates the offset.
                    if (current.Constraint == constraint && (int) adjustment.Delta == 0)
                    {
                        return;
                    }

                    // For example, an offset of 5 with a negated delta of -3 gives a new offset of
                    // 2, while the duration value stays as it was.
                    var adjustedOffset = (int) current.Offset + (int) DeltaAdjustment.Negate(adjustment.Delta);

                    estimate.spread = spread.Update(
                        new Duration(current.Value, new DurationOffset(adjustedOffset), constraint));
                }
                else
                {
                    // For None estimates, discrete positions are shifted by the negated delta and
                    // bounded by the new constraint, and the duration is then set to the full
                    // constraint length.
                    estimate.discreteValues.AdjustPositions((int) DeltaAdjustment.Negate(adjustment.Delta),
                        (int) constraint);
                    estimate.spread = spread.Update(new Duration(new DurationValue((int) constraint), constraint));
                }
            }
        }

        /// <summary>
        /// Used when the proposal has no period: only the constraint length changes, so offsets and
        /// positions are not shifted.
        /// </summary>
        private sealed class ConstraintDurationAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(ResourceEstimate estimate, DurationAdjustment adjustment)
            {
                var constraint = new DurationConstraint((int) adjustment.Value);
                var spread = estimate.spread;

                if (estimate.Method != SpreadMethod.None)
                {
                    var current = estimate.Duration;
                    if ((int) current.Value > (int) constraint)
                    {
                        throw new InvalidOperationException("New constraint is shorter than current duration");
                    }

                    // Unlike the period strategy, the delta is ignored here, so an unchanged
                    // constraint always returns.
                    if (current.Constraint == constraint)
                    {
                        return;
                    }

                    estimate.spread = spread.Update(
                        current.Update(new DurationConstraint((int) adjustment.Value)));
                }
                else
                {
                    // A shift of zero still makes the collection adjust its positions to the new
                    // constraint length before the duration grows or shrinks to match it.
                    estimate.discreteValues.AdjustPositions(0, (int) constraint);
                    estimate.spread = spread.Update(new Duration(new DurationValue((int) constraint), constraint));
                }
            }
        }

        /// <summary>
        /// Returns a new, stateless strategy instance on each call.
        /// </summary>
        private static IConstraintAdjustmentStrategy GetConstraintAdjustmentStrategyFor(TaskConstraintInfo info)
        {
            if (info.Proposal.HasPeriod)
            {
                return new ConstraintPeriodAdjustmentStrategy();
            }

            return new ConstraintDurationAdjustmentStrategy();
        }

        public double DiscreteAmount => discreteValues.Amount;

        /// <summary>
        /// Returns the internal collection itself, so callers see later changes to it.
        /// </summary>
        public IEnumerable<SpreadValue> GetDiscreteValues()
        {
            return discreteValues;
        }

        /// <summary>
        /// Sets one position's value; only allowed for None estimates. Positions must be below the
        /// duration value, so with a duration of 12 the highest accepted position is 11.
        /// </summary>
        public void SetDiscrete(SpreadValue value)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (spread.Method != SpreadMethod.None)
            {
                throw new InvalidOperationException("Invalid method");
            }

            if (value.Position >= spread.Duration.Value.Value)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            discreteValues.Update(value);

            RaiseOnChanged();
        }

        /// <summary>
        /// Same guards as SetDiscrete, applied to a bare position before removal.
        /// </summary>
        public void RemoveDiscrete(int position)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (spread.Method != SpreadMethod.None)
            {
                throw new InvalidOperationException("Invalid method");
            }

            if (position >= spread.Duration.Value.Value)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }

            discreteValues.Remove(position);

            RaiseOnChanged();
        }

        /// <summary>
        /// Clears without any method or conflict check and without calling RaiseOnChanged.
        /// </summary>
        public void ClearDiscretes()
        {
            discreteValues.Clear();
        }

        /// <summary>
        /// Passes both bounds straight to the collection, with no method or conflict check and no
        /// notification.
        /// </summary>
        public void ClearOutside(int constrainDelta, int durationValue)
        {
            discreteValues.ClearOutside(constrainDelta, durationValue);
        }

        public double? Fee => fee;

        /// <summary>
        /// Null is accepted as a fee; only an actual change calls RaiseOnChanged.
        /// </summary>
        public void Update(double? value)
        {
            if (fee == value)
            {
                return;
            }

            fee = value;
            RaiseOnChanged();
        }

        public EstimateType EstimateType => EstimateType.Resource;

        /// <summary>
        /// Replaces the whole duration, including constraint and offset, with no method check and
        /// no constraint fit check, and without calling RaiseOnChanged.
        /// </summary>
        public void FlexShift(Duration duration)
        {
            if (HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(this);
            }

            if (duration is null)
            {
                throw new ArgumentNullException(nameof(duration));
            }

            if (Duration == duration)
            {
                return;
            }

            spread = spread.Update(duration);
        }

        /// <summary>
        /// The discrete-value counterpart of FlexShift, limited to None estimates. The last flag is
        /// forwarded so the collection can drop values outside the new period.
        /// </summary>
        public void FlexShiftDiscretes(int offset, int duration, bool cutOutsidePeriodValues)
        {
            if (Method != SpreadMethod.None)
            {
                throw new InvalidOperationException("Cannot change duration for non-None spread method");
            }

            discreteValues.FlexShiftPositions(offset, duration, cutOutsidePeriodValues);
        }

        /// <summary>
        /// Produces the persisted form that Factory.CreateFrom reads back, with every id cast to
        /// Guid.
        /// </summary>
        public ResourceEstimateSnapshot GetSnapshot()
        {
            var snapshot = new ResourceEstimateSnapshot();
            snapshot.Id = (Guid) Id;
            snapshot.ProposalBreakdownStructure = (Guid) proposalBreakdownStructure;
            snapshot.Task = (Guid) task;
            snapshot.Alias = (Guid) alias;
            snapshot.Spread = spread.GetSnapshot();
            snapshot.EquivalentHeads = equivalentHeads;
            snapshot.Fee = fee;

            // Keys are positions, so Dictionary.Add throws if the collection ever held two values
            // at the same position.
            snapshot.DiscreteValues = new Dictionary<int, double>(discreteValues.Count);
            foreach (var value in discreteValues)
            {
                snapshot.DiscreteValues.Add(value.Position, value.Value);
            }

            return snapshot;
        }

        /// <summary>
        /// The optional callback is awaited before the deletion event is recorded, so if the
        /// callback throws, no ResourceEstimateDeleted event is recorded.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(ResourceEstimate estimate, Func<ResourceEstimate, System.Threading.Tasks.Task> onDelete)
        {
            if (estimate is null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (onDelete != null)
            {
                await onDelete(estimate);
            }

            estimate.Record(new ResourceEstimateDeleted(estimate));
        }
    }
}
