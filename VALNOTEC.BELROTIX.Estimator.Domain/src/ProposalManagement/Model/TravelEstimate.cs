/*
 * Models a travel cost estimate tied to a breakdown structure, a task and a travel item. It holds
 * a head count, a day count, an optional fee, expenses keyed by expense id, and a spread that
 * distributes an amount over a duration by curve, by load, or by per-position discrete values.
 * Each spread change calls a SpreadInfo Update method and stores the returned instance in the
 * spread field. Choosing a curve or load method clears the discrete values, which can only be
 * edited while the method is None. Conflicted curve data blocks many edits, and task constraint
 * changes pick a strategy by whether the proposal has a period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Aggregate root that acts as its own ISpreadContainer rather than wrapping one. All spread
    /// state lives in the spread field plus discreteValues.
    /// </summary>
    public sealed class TravelEstimate : AggregateRoot, ISpreadContainer
    {
        private EntityId proposalBreakdownStructure;
        private EntityId task;
        private EntityId travel;
        private SpreadInfo spread;
        /// <summary>
        /// Per-position values used under the None method; positions are checked against the
        /// spread's duration value before they are set or removed.
        /// </summary>
        private DiscreteCollection discreteValues;
        /// <summary>
        /// People and days are stored as primitives and converted to and from the People and Days
        /// types with explicit casts in both directions.
        /// </summary>
        private short people;
        private double days;
        private double? fee;

        /// <summary>
        /// Keyed by the Expense id each TravelEstimateExpense carries, so an estimate holds at most
        /// one entry per expense definition.
        /// </summary>
        public IDictionary<EntityId, TravelEstimateExpense> expenses;

        /// <summary>
        /// Reached only through Factory. The ids and the spread must not be null, and id is handed
        /// to the base class. Expenses are enumerated once into the dictionary, so a repeated
        /// Expense id makes Dictionary.Add throw ArgumentException. Lazy iterators passed by
        /// CreateFrom are consumed here.
        /// </summary>
        private TravelEstimate(
            EntityId id,
            EntityId proposalBreakdownStructure,
            EntityId task,
            EntityId travel,
            People people,
            Days days,
            SpreadInfo spread,
            IEnumerable<SpreadValue> values,
            IEnumerable<TravelEstimateExpense> expenses
        ) : base(id)
        {
            if (proposalBreakdownStructure == null)
                throw new ArgumentNullException(nameof(proposalBreakdownStructure));

            this.proposalBreakdownStructure = proposalBreakdownStructure ?? throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            this.spread = spread ?? throw new ArgumentNullException(nameof(spread));
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            this.travel = travel ?? throw new ArgumentNullException(nameof(travel));
            this.people = (short)people;
            this.days = (double)days;
            discreteValues = new DiscreteCollection(values);

            this.expenses = new Dictionary<EntityId, TravelEstimateExpense>();
            foreach (var expense in expenses)
            {
                this.expenses.Add(expense.Expense, expense);
            }
        }

        public EntityId ProposalBreakdownStructure => this.proposalBreakdownStructure;

        public EntityId Task => this.task;

        public EntityId Travel => this.travel;

        /// <summary>
        /// Raises the change notification only when the target differs from the current travel
        /// under EntityId's == comparison.
        /// </summary>
        public void Move(EntityId targetTravel)
        {
            if (travel == targetTravel)
                return;
            travel = targetTravel;
            RaiseOnChanged();
        }


        // SpreadContainer interface implementation (this entity own, instead of delegation)

        public ISpreadInfo Info => this.spread;
        public bool HasConflictedData => this.spread.IsCurveConflicted;


        public People People => (People)people;
        /// <summary>
        /// Stores the count and ignores an equal value. Quantities of existing expenses are not
        /// recalculated; CalcQuantity runs only when expenses are added.
        /// </summary>
        public void UpdatePeople(People people)
        {
            if (this.people == (short)people)
                return;
            this.people = (short)people;
        }

        public Days Days => (Days)days;
        public void UpdateDays(Days days)
        {
            if (this.days == (double)days)
                return;
            this.days = (double)days;
        }

        public double? Fee => this.fee;
        public void UpdateFee(double? value)
        {
            if (fee == value)
                return;
            fee = value;
        }

        public IEnumerable<TravelEstimateExpense> Expenses => expenses.Values;
        public bool HasExpense(EntityId expense) => expenses.ContainsKey(expense);

        private void EnsureExpenseExists(EntityId expense)
        {
            if (!HasExpense(expense))
                throw new InvalidOperationException($"Travel Estimate doesn't containt Expense '{expense.Value}'.");
        }

        /// <summary>
        /// Throws InvalidOperationException through EnsureExpenseExists when the id is not present,
        /// so every expense update below fails the same way for an unknown id.
        /// </summary>
        public TravelEstimateExpense GetExpense(EntityId expense)
        {
            EnsureExpenseExists(expense);
            return expenses[expense];
        }

        /// <summary>
        /// Each definition's quantity comes from CalcQuantity using the current People and Days.
        /// Because each key is added before the next definition is checked, a repeat inside the
        /// same batch also throws. Definitions added before the throw stay added.
        /// </summary>
        public void AddDefaultExpenseData(IEnumerable<TravelExpenseDefinition> addedExpenses, TravelMiscQtyFormula miscQtyFormula)
        {
            foreach (var expenseDefinition in addedExpenses)
            {
                if (expenses.Keys.Contains(expenseDefinition.Id))
                {
                    throw new DuplicatedTravelExpenseException(expenseDefinition.Id);
                }

                var quantity = this.CalcQuantity(expenseDefinition, miscQtyFormula);
                expenses.Add(expenseDefinition.Id, TravelEstimateExpense.Factory.Create(expenseDefinition.Id, quantity, 0));
            }
        }

        /// <summary>
        /// Ids are removed in order. An unknown id throws after the earlier ids in the batch are
        /// already gone.
        /// </summary>
        public void RemoveExpenseData(IEnumerable<EntityId> removedExpenses)
        {
            foreach (var expenseId in removedExpenses)
            {
                EnsureExpenseExists(expenseId);
                expenses.Remove(expenseId);
            }
        }
        /// <summary>
        /// These pass straight to the stored expense. The rate variants return whatever bool the
        /// expense reports.
        /// </summary>
        public void UpdateExpenseQuantity(EntityId expense, double quantity) => GetExpense(expense).UpdateQuantity(quantity);
        public bool UpdateExpenseRate(EntityId expense, double? rate = null) => GetExpense(expense).UpdateRate(rate);
        public void UpdateExpenseQuantity2(EntityId expense, double? quantity) => GetExpense(expense).UpdateQuantity2(quantity);
        public void UpdateExpenseQuantity3(EntityId expense, double? quantity) => GetExpense(expense).UpdateQuantity3(quantity);
        public bool UpdateExpenseRate2(EntityId expense, double? rate = null) => GetExpense(expense).UpdateRate2(rate);
        public bool UpdateExpenseRate3(EntityId expense, double? rate = null) => GetExpense(expense).UpdateRate3(rate);


        // SpreadedContainer interface implementation (delegation to SpreadInfo)

        public bool HasCurve => this.spread.Curve.HasValue;
        public CurveInfo Curve => this.spread.Curve;
        public SpreadMethod Method => this.spread.Method;
        /// <summary>
        /// Accepts only curve-based methods; Load and None have dedicated methods. When a
        /// conflicted curve is replaced by a non-conflicted one, the event is recorded with the old
        /// curve before spread is overwritten. Discrete values are cleared because a curve spread
        /// does not use them.
        /// </summary>
        public void Assign(CurveInfo curve, SpreadMethod method)
        {
            if (method == SpreadMethod.Load || method == SpreadMethod.None)
                throw new ArgumentException("Invalid method");

            if (spread.IsCurveConflicted && !curve.Conflicted)
            {
                var oldCurve = spread.Curve;
                this.Record(new TravelEstimateConflictedCurveChanged(this, oldCurve));
            }

            spread = spread.Update(curve, method);
            discreteValues.Clear();
        }

        /// <summary>
        /// Switches to None and fills discrete values from the caller. It requires that the method
        /// is not already None and that no discrete values exist. Positions are adjusted with
        /// Duration read after the spread has been updated, so they fit the None spread's duration.
        /// </summary>
        public void AssignNoneMethod(IEnumerable<SpreadValue> values, int offset)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            if (spread.Method == SpreadMethod.None)
                throw new InvalidOperationException("Has none method");

            if (discreteValues.Count > 0)
                throw new InvalidOperationException("Contains discrete values");

            if (spread.IsCurveConflicted)
            {
                var oldCurve = spread.Curve;
                this.Record(new TravelEstimateConflictedCurveChanged(this, oldCurve));
            }

            spread = spread.UpdateToNoneMethod();
            discreteValues = new DiscreteCollection(values);
            discreteValues.AdjustPositions(offset, Duration.Value.Value);
        }

        /// <summary>
        /// Same checks and switch as AssignNoneMethod, but the supplied positions are kept exactly
        /// as given.
        /// </summary>
        public void AssignAnnualNoneMethod(IEnumerable<SpreadValue> values)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (values == null)
                throw new ArgumentNullException(nameof(values));
            if (spread.Method == SpreadMethod.None)
                throw new InvalidOperationException("Has none method");

            if (discreteValues.Count > 0)
                throw new InvalidOperationException("Contains discrete values");

            if (spread.IsCurveConflicted)
            {
                var oldCurve = spread.Curve;
                this.Record(new TravelEstimateConflictedCurveChanged(this, oldCurve));
            }

            spread = spread.UpdateToNoneMethod();
            discreteValues = new DiscreteCollection(values);
        }

        /// <summary>
        /// Calling it again while already on Load does nothing. Otherwise the spread moves to Load
        /// and any discrete values are dropped.
        /// </summary>
        public void AssignLoadMethod()
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (spread.Method == SpreadMethod.Load)
                return;

            if (spread.IsCurveConflicted)
            {
                var oldCurve = spread.Curve;
                this.Record(new TravelEstimateConflictedCurveChanged(this, oldCurve));
            }

            spread = spread.UpdateToLoadMethod();
            discreteValues.Clear();
        }


        // SpreadedContainer interface implementation (delegation to SpreadInfo)

        public double Amount => this.spread.Amount;
        /// <summary>
        /// Rejected under None. An equal amount returns before any update or notification, so a
        /// change is raised only on a real difference.
        /// </summary>
        public void SetAmount(double amount)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (spread.Method == SpreadMethod.None)
                throw new ArgumentException("Invalid amount for method = none");

            if (spread.Amount == amount)
                return;

            spread = spread.Update(amount);
            RaiseOnChanged();
        }

        /// <summary>
        /// Sets amount, curve and method in one step and skips only when all three already match.
        /// Unlike the single-argument overload it does not check for conflicted data. It clears the
        /// discrete values because the result is always a curve method.
        /// </summary>
        public void SetAmount(double amount, CurveInfo info, SpreadMethod method)
        {
            if (method == SpreadMethod.Load || method == SpreadMethod.None)
                throw new ArgumentException("Invalid method");

            if (spread.Amount == amount
                && info == this.Curve
                && method == this.Method)
                return;

            spread = spread.Update(amount, info, method);
            discreteValues.Clear();
            RaiseOnChanged();
        }

        public Duration Duration => this.spread.Duration;

        /// <summary>
        /// Replaces the whole Duration (value, offset and constraint) as given. It does not check
        /// the method, touch discrete values or raise a change.
        /// </summary>
        public void FlexShift(Duration duration)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (duration == null)
                throw new ArgumentNullException(nameof(duration));
            if (this.Duration == duration)
                return;

            spread = spread.Update(duration);
        }

        /// <summary>
        /// Position shifting is left to the discrete collection. cutOutsidePeriodValues is passed
        /// through unchanged.
        /// </summary>
        public void FlexShiftDiscretes(int offset, int duration, bool cutOutsidePeriodValues)
        {
            if (this.Method != SpreadMethod.None)
                throw new InvalidOperationException("Cannot change duration for non-None spread method");

            discreteValues.FlexShiftPositions(offset, duration, cutOutsidePeriodValues);
        }

        /// <summary>
        /// Only for curve or load methods, and the constraint is kept. duration plus offset must
        /// not exceed it: with constraint 12, duration 8 and offset 5 give 13 and throw, while
        /// offset 4 gives 12 and is accepted.
        /// </summary>
        public void Update(DurationValue duration, DurationOffset offset)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (duration == null)
                throw new ArgumentNullException(nameof(duration));
            if (offset == null)
                throw new ArgumentNullException(nameof(offset));
            if (this.Method == SpreadMethod.None)
                throw new InvalidOperationException("Cannot change duration for None spread method");

            if (duration.Value + offset.Value > this.Duration.Constraint.Value)
                throw new TravelEstimateDurationOutsideOfTaskDurationException(this, duration, offset, this.Duration.Constraint);

            if (this.Duration.Value == duration && this.Duration.Offset == offset)
                return;

            spread = spread.Update(new Duration(duration, offset, this.Duration.Constraint));
        }

        /// <summary>
        /// info must describe this estimate's task. A change is raised after the strategy runs,
        /// even when the strategy returned early without altering anything.
        /// </summary>
        public void OnConstraintChanged(TaskConstraintInfo info, DurationAdjustment adjustment)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (adjustment == null) throw new ArgumentNullException(nameof(adjustment));
            if (this.task != info.Task.Id) throw new ArgumentException(nameof(info));

            GetConstraintAdjustmentStrategyFor(info).Update(this, adjustment);
            RaiseOnChanged();
        }

        /// <summary>
        /// A proposal with a period uses the period strategy, which also moves positions by the
        /// adjustment's Delta. Otherwise only the constraint length changes.
        /// </summary>
        private static IConstraintAdjustmentStrategy GetConstraintAdjustmentStrategyFor(TaskConstraintInfo info)
        {
            return info.Proposal.HasPeriod
                ? new ConstraintPeriodAdjustmentStrategy()
                : new ConstraintDurationAdjustmentStrategy()
            ;
        }

        private interface IConstraintAdjustmentStrategy
        {
            void Update(TravelEstimate estimate, DurationAdjustment adjustment);
        }

        /// <summary>
        /// The new constraint is adjustment.Value cast to int. Under None, discrete positions are
        /// fitted into it with offset zero and the duration becomes the full constraint. Otherwise
        /// the current duration must fit: with duration 6, a drop from 10 to 8 keeps value and
        /// offset and sets constraint 8, while duration 9 throws.
        /// </summary>
        private sealed class ConstraintDurationAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(TravelEstimate estimate, DurationAdjustment adjustment)
            {
                var constraint = new DurationConstraint((int)adjustment.Value);
                var ai = estimate.spread;
                if (estimate.Method == SpreadMethod.None)
                {
                    estimate.discreteValues.AdjustPositions(0, (int)constraint);
                    estimate.spread = ai.Update(new Duration(new DurationValue((int)constraint), constraint));
                }
                else
                {
                    var d = estimate.Duration;
                    if ((int)d.Value > (int)constraint)
                        throw new InvalidOperationException("New constraint is shorter than current duration");

                    if (d.Constraint == constraint)
                        return;

                    estimate.spread = ai.Update(d.Update(new DurationConstraint((int)adjustment.Value)));
                }
            }
        }

        /// <summary>
        /// Like the duration strategy, but it also shifts by the value DeltaAdjustment.Negate
        /// returns for adjustment.Delta. Under None that value is the offset given to
        /// AdjustPositions. Otherwise it is added to the current offset; if it yields -2 with
        /// offset 3, the new offset is 1. It skips only when the constraint is unchanged and Delta
        /// is zero.
        /// </summary>
        private sealed class ConstraintPeriodAdjustmentStrategy : IConstraintAdjustmentStrategy
        {
            public void Update(TravelEstimate estimate, DurationAdjustment adjustment)
            {
                var constraint = new DurationConstraint((int)adjustment.Value);
                var si = estimate.spread;
                if (estimate.Method == SpreadMethod.None)
                {
                    estimate.discreteValues.AdjustPositions((int)DeltaAdjustment.Negate(adjustment.Delta), (int)constraint);
                    estimate.spread = si.Update(new Duration(new DurationValue((int)constraint), constraint));
                }
                else
                {
                    var d = estimate.Duration;
                    if ((int)d.Value > (int)constraint)
                        throw new InvalidOperationException("New constraint is shorter than current duration");

                    if (d.Constraint == constraint && adjustment.Delta == 0)
                        return;

                    var offset = (int)d.Offset + (int)DeltaAdjustment.Negate(adjustment.Delta);
                    estimate.spread = si.Update(new Duration(d.Value, new DurationOffset(offset), constraint));
                }
            }
        }

        public double DiscreteAmount => this.discreteValues.Amount;
        /// <summary>
        /// Returns the internal collection instance itself, typed as an enumerable.
        /// </summary>
        public IEnumerable<SpreadValue> GetDiscreteValues() => discreteValues;

        /// <summary>
        /// Allowed only under None. The position must be below the duration value, so with a
        /// duration of 12, positions up to 11 are accepted. The collection's Update decides whether
        /// an existing position is replaced.
        /// </summary>
        public void SetDiscrete(SpreadValue value)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (spread.Method != SpreadMethod.None)
                throw new InvalidOperationException("Invalid method");
            if (value.Position >= (int)spread.Duration.Value)
                throw new ArgumentOutOfRangeException(nameof(value));

            discreteValues.Update(value);
            RaiseOnChanged();
        }

        /// <summary>
        /// Follows the same method and upper-bound rules as SetDiscrete.
        /// </summary>
        public void RemoveDiscrete(int position)
        {
            if (this.HasConflictedData)
                throw new TravelEstimateConflictedDataException(this);
            if (spread.Method != SpreadMethod.None)
                throw new InvalidOperationException("Invalid method");
            if (position >= (int)spread.Duration.Value)
                throw new ArgumentOutOfRangeException(nameof(position));

            discreteValues.Remove(position);
            RaiseOnChanged();
        }

        /// <summary>
        /// Clears the discrete values with no method or conflict check and no change notification.
        /// </summary>
        public void ClearDiscretes()
        {
            this.discreteValues.Clear();
        }

        /// <summary>
        /// Hands both bounds to the collection without validation or notification.
        /// </summary>
        public void ClearOutside(int constrainDelta, int durationValue)
        {
            this.discreteValues.ClearOutside(constrainDelta, durationValue);
        }

        public EstimateType EstimateType => EstimateType.Travel;

        // SNAPSHOT

        public TravelEstimateSnapshot GetSnapshot()
        {
            var snapshot = new TravelEstimateSnapshot();
            snapshot.Id = this.Id;
            snapshot.ProposalBreakdownStructure = proposalBreakdownStructure;
            snapshot.Task = task;
            snapshot.Travel = travel;
            snapshot.Spread = this.spread.GetSnapshot();
            snapshot.People = this.people;
            snapshot.Days = this.days;
            snapshot.Fee = this.fee;
            snapshot.DiscreteValues = new Dictionary<int, double>(this.discreteValues.Count);
            foreach (var value in this.discreteValues)
            {
                snapshot.DiscreteValues.Add(value.Position, value.Value);
            }
            snapshot.Expenses = new List<TravelEstimateExpenseSnapshot>();
            foreach (var item in this.expenses.Values)
            {
                snapshot.Expenses.Add(item.GetSnapshot());
            }
            return snapshot;
        }

        /// <summary>
        /// Every path builds through the private constructor. Create and Import construct
        /// identically and leave fee null, while CreateFrom and CopyFrom set fee afterwards through
        /// an object initializer.
        /// </summary>
        public static class Factory
        {
            public static TravelEstimate Create(
                EntityId id,
                EntityId proposalBreakdownStructure,
                EntityId task,
                EntityId travel,
                short people,
                double days,
                SpreadInfo spread,
                IEnumerable<SpreadValue> values,
                IEnumerable<TravelEstimateExpense> expenses
            )
            {
                return new TravelEstimate(
                    id,
                    proposalBreakdownStructure,
                    task,
                    travel,
                    (People)people,
                    (Days)days,
                    spread,
                    values,
                    expenses
                );
            }

            /// <summary>
            /// SpreadInfo is rebuilt first. Discrete values and expenses come from lazy iterators
            /// that the constructor enumerates at once. Fee is restored through the initializer
            /// because the constructor takes no fee.
            /// </summary>
            public static TravelEstimate CreateFrom(TravelEstimateSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                var spread = SpreadInfo.Factory.CreateFrom(snapshot.Spread);

                return new TravelEstimate(
                    (EntityId)(snapshot.Id),
                    snapshot.ProposalBreakdownStructure,
                    snapshot.Task,
                    snapshot.Travel,
                    (People)(snapshot.People),
                    (Days)(snapshot.Days),
                    spread,
                    GetDiscreteValuesFrom(snapshot),
                    GetExpensesFrom(snapshot)
                )
                {
                    fee = snapshot.Fee
                };
            }

            public static TravelEstimate Import(
                EntityId id,
                EntityId proposalBreakdownStructure,
                EntityId task,
                EntityId travel,
                short people,
                double days,
                SpreadInfo spread,
                IEnumerable<SpreadValue> values,
                IEnumerable<TravelEstimateExpense> expenses
                )
            {
                return new TravelEstimate(
                    id,
                    proposalBreakdownStructure,
                    task,
                    travel,
                    (People)people,
                    (Days)days,
                    spread,
                    values,
                    expenses
                );
            }

            private static IEnumerable<SpreadValue> GetDiscreteValuesFrom(TravelEstimateSnapshot snapshot)
            {
                foreach (var value in snapshot.DiscreteValues)
                {
                    yield return new SpreadValue(value.Key, value.Value);
                }
            }

            private static IEnumerable<TravelEstimateExpense> GetExpensesFrom(TravelEstimateSnapshot snapshot)
            {
                foreach (var item in snapshot.Expenses)
                {
                    yield return TravelEstimateExpense.Factory.CreateFrom(item);
                }
            }

            /// <summary>
            /// Keeps the source's people, days, fee and discrete values. It takes a new id, spread,
            /// expenses, travel, task and breakdown structure from the caller.
            /// </summary>
            public static TravelEstimate CopyFrom(TravelEstimate source,
                EntityId id,
                SpreadInfo targetSpread,
                IEnumerable<TravelEstimateExpense> targetExpenses,
                EntityId targetTravel,
                EntityId targetTask,
                EntityId targetPBS)
            {
                return new TravelEstimate(
                    id,
                    targetPBS,
                    targetTask,
                    targetTravel,
                    source.People,
                    source.Days,
                    targetSpread,
                    source.discreteValues,
                    targetExpenses
                )
                {
                    fee = source.fee,
                };
            }
        }

        /// <summary>
        /// The estimate must not be null. A null callback completes without doing anything, and
        /// otherwise the callback's task is awaited.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(TravelEstimate estimate, Func<TravelEstimate, System.Threading.Tasks.Task> onDelete)
        {
            if (estimate == null)
                throw new ArgumentNullException(nameof(estimate));

            if (onDelete != null)
                await onDelete(estimate);
        }

        /// <summary>
        /// With People 3 and Days 5: PeopleDays 15, PeopleDaysExceptLast 4×3=12, FirstAndLastDays
        /// 2, DaysExceptFirstAndLast 3, PeopleFirstAndLastDays 6, PeopleDaysExceptFirstAndLast 9.
        /// With Days 1, FirstAndLastDays gives 1 and the except-first-and-last forms clamp to 0. A
        /// formula value not listed throws.
        /// </summary>
        private double CalcQuantity(TravelExpenseDefinition expenseDefinition, TravelMiscQtyFormula miscQtyFormula)
        {
            var formula = this.GetFormula(expenseDefinition, miscQtyFormula);
            switch (formula)
            {
                case TravelExpenseQtyFormula.Zero:
                    return 0;
                case TravelExpenseQtyFormula.One:
                    return 1;
                case TravelExpenseQtyFormula.People:
                    return (short)People;
                case TravelExpenseQtyFormula.Days:
                    return (double)Days;
                case TravelExpenseQtyFormula.PeopleDays:
                    return ((short)People) * (double)Days;
                case TravelExpenseQtyFormula.PeopleDaysExceptLast:
                    return Math.Max((double)Days - 1, 0) * ((short)People);
                case TravelExpenseQtyFormula.FirstAndLastDays:
                    return Math.Min((double)Days, 2);
                case TravelExpenseQtyFormula.DaysExceptFirstAndLast:
                    return Math.Max((double)Days - 2, 0);
                case TravelExpenseQtyFormula.PeopleFirstAndLastDays:
                    return (short)People * Math.Min((double)Days, 2);
                case TravelExpenseQtyFormula.PeopleDaysExceptFirstAndLast:
                    return (short)People * Math.Max((double)Days - 2, 0);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Miscellaneous expense types ignore their own default and use the caller's formula, cast
        /// between the two enums by underlying value.
        /// </summary>
        private TravelExpenseQtyFormula GetFormula(TravelExpenseDefinition expenseDefinition, TravelMiscQtyFormula miscQtyFormula)
        {
            if (expenseDefinition.Type.IsMiscellaneous())
            {
                return (TravelExpenseQtyFormula)miscQtyFormula;
            }
            return expenseDefinition.DefaultQuantityFormula;
        }
    }
}
