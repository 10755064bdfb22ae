using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Collects the cost of a single trip, one entry per expense definition, and scales it by the
    /// trip count.
    /// </summary>
    public sealed class TravelEstimateCostInfo
    {
        /// <summary>
        /// Keyed by expense definition id so the same expense cannot be added twice to TripCost.
        /// </summary>
        private Dictionary<EntityId, TravelEstimateExpenseCostInfo> expenses;




        /// <summary>
        /// Creates a new instance of <see cref="TravelEstimateCostInfo"/> class.
        /// </summary>
        public TravelEstimateCostInfo()
        {
            expenses = new Dictionary<EntityId, TravelEstimateExpenseCostInfo>();
        }

        /// <summary>
        /// Gets or sets the days.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the days.</returns>
        public double Days { get; set; }

        /// <summary>
        /// Gets or sets the people.
        /// </summary>
        /// <returns>A <see cref="short"/> that contains the people.</returns>
        public short People { get; set; }

        /// <summary>
        /// Gets or sets the trips.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the trips.</returns>
        public double Trips { get; set; }

        /// <summary>
        /// Gets or sets the trip cost.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the trip cost.</returns>
        public double TripCost { get; set; }

        /// <summary>
        /// Gets the trip cost.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the total cost (<see cref="Trips"/> * <see cref="TripCost"/>).</returns>
        public double TotalCost => Trips * TripCost;

        /// <summary>
        /// Add a new expense to the list.
        /// </summary>
        /// <param name="item"><see cref="TravelEstimateExpenseCostInfo"/> to add.</param>
        /// <returns>True if added, false otherwise.</returns>
        public bool AddExpense(TravelEstimateExpenseCostInfo item)
        {
            // A repeated id is turned away before TripCost changes, so the running total never
            // includes the same expense twice.
            if(expenses.ContainsKey(item.ExpenseDefinitionId))
            {
                return false;
            }

            expenses.Add(item.ExpenseDefinitionId, item);
            // TripCost is built up only here, so it stays in step with the dictionary only while
            // expenses are added and never removed.
            this.TripCost += item.Cost;
            // Cost3 is never added to TripCost, only Cost and, when it has a value, Cost2. For
            // example, Cost 100 plus Cost2 40 adds 140 to TripCost.
            if (item.Cost2.HasValue)
            {
                this.TripCost += item.Cost2.Value;
            }
            return true;
        }

        /// <summary>
        /// Get an expense with the specified id.
        /// </summary>
        /// <param name="expense">Expense's Id to find.</param>
        /// <returns><see cref="TravelEstimateExpenseCostInfo"/> expense with <paramref name="expense"/> or null if not exists.</returns>
        public TravelEstimateExpenseCostInfo GetExpense(EntityId expense)
        {
            TravelEstimateExpenseCostInfo result = null;
            // Gives null instead of throwing when the id is missing.
            return (expenses.TryGetValue(expense, out result) ? result : null);
        }

        /// <summary>
        /// Get all expenses that contain the instance.
        /// </summary>
        /// <returns>A set of <see cref="TravelEstimateExpenseCostInfo"/> objects.</returns>
        public IEnumerable<TravelEstimateExpenseCostInfo> GetExpenses()
        {
            // This is a live view of the dictionary, so later AddExpense calls show up in any
            // sequence already handed out.
            return expenses.Values;
        }
    }

    /// <summary>
    /// One expense line with up to three quantity and rate pairs. Cost uses CostQuantity, not
    /// Quantity.
    /// </summary>
    public sealed class TravelEstimateExpenseCostInfo
    {
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <returns>A <see cref="int"/> that contains the position.</returns>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the expense definition.
        /// </summary>
        /// <returns>A <see cref="EntityId"/> that contains the expense's id.</returns>
        public EntityId ExpenseDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the expense name.
        /// </summary>
        /// <returns>A <see cref="string"/> that contains the name.</returns>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the expense type.
        /// </summary>
        /// <returns>A <see cref="TravelExpenseType"/> that contains the expense type.</returns>
        public TravelExpenseType Type { get; set; }

        /// <summary>
        /// Gets or sets the cost quantity.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the cost quantity.</returns>
        public double CostQuantity { get; set; }

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the quantity.</returns>
        public double Quantity { get; set; }

        /// <summary>
        /// Gets or sets the rate.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the rate.</returns>
        public double Rate { get; set; }

        /// <summary>
        /// Gets the cost.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the cost(CostQuantity * Rate).</returns>
        public double Cost => CostQuantity * Rate;
        /// <summary>
        /// Gets or sets the quantity #2.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the quantity #2.</returns>
        public double? Quantity2 { get; set; }
        
        /// <summary>
        /// Gets or sets the rate #2.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the rate #2.</returns>
        public double? Rate2 { get; set; }

        /// <summary>
        /// Gets the cost #2.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the cost (Quantity2 * Rate2).</returns>
        public double? Cost2
        {
            get
            {
                // Both values of the pair are needed. If either is null, Cost2 is null instead of
                // 0, and that null is how AddExpense decides to leave it out of the total.
                return Quantity2 == null || Rate2 == null ? (double?)null : Quantity2.Value * Rate2.Value;
            }
        }

        /// <summary>
        /// Gets or sets the quantity #3.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the quantity #3.</returns>
        public double? Quantity3 { get; set; }
        
        /// <summary>
        /// Gets or sets the rate #3.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the rate #3.</returns>
        public double? Rate3 { get; set; }

        /// <summary>
        /// Gets the cost #3.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the cost (Quantity3 * Rate3).</returns>
        public double? Cost3
        {
            get
            {
                return Quantity3 == null || Rate3 == null ? (double?)null : Quantity3.Value * Rate3.Value;
            }
        }
    }
    /// <summary>
    /// Holds state between calls. Set picks the destination element, people and days, and
    /// invalidates any cached result.
    /// </summary>
    public sealed class TravelEstimateCostCalculator
    {
        private TravelExpenseLibrarySnapshot expenseLibrary;
        private TravelEstimateExpenseCostCalculator expenseCostCalculator;
        private TravelEstimateSnapshot travelEstimate;
        private TravelRateTableSnapshot.DestinationElementSnapshot element;
        /// <summary>
        /// Cleared on every Set, so a result can never be reused after a different element, people
        /// count or day count has been chosen.
        /// </summary>
        private TravelEstimateCostInfo resultCache;
        private Period proposalPeriod;
        private int fiscalOffset;
        private TimeFrame timeFrame = TimeFrame.Undefined;

        /// <summary>
        /// Creates a new instance of <see cref="TravelEstimateCostCalculator"/>.
        /// </summary>
        /// <param name="rateTable">Rate table</param>
        /// <param name="expenseLibrary">Expense library</param>
        /// <param name="settings">Settings for this calculation.</param>
        /// <exception cref="ArgumentNullException">
        /// expenseLibrary was null.
        /// </exception>
        public TravelEstimateCostCalculator(TravelRateTableSnapshot rateTable, TravelExpenseLibrarySnapshot expenseLibrary, ProposalTravelInfoSnapshot settings)
        {
            this.expenseLibrary = expenseLibrary ?? throw new ArgumentNullException(nameof(expenseLibrary));
            // The rate table goes to the expense cost calculator without a null check at this
            // point.
            this.expenseCostCalculator = new TravelEstimateExpenseCostCalculator(rateTable, settings);
        }

        /// <summary>
        /// Set expense to make a calculation.
        /// </summary>
        /// <param name="travelEstimate">Travel estimate to make a calculation.</param>
        /// <param name="element">The element of rate table that contains the estimate.</param>
        /// <exception cref="ArgumentNullException">
        /// travelEstimate was null.
        /// </exception>
        public void Set(TravelEstimateSnapshot travelEstimate, TravelRateTableSnapshot.DestinationElementSnapshot element)
        {
            if (travelEstimate == null)
            {
                throw new ArgumentNullException(nameof(travelEstimate));
            }

            // The estimate has to be assigned after the overload runs, because that overload
            // resets travelEstimate to null.
            this.Set(element, travelEstimate.People, travelEstimate.Days);
            this.travelEstimate = travelEstimate;
        }

        /// <summary>
        /// Set expense to make a calculation.
        /// </summary>
        /// <param name="element">The element of rate table that contains the estimate.</param>
        /// <param name="people"><see cref="short"/> that contains the number of people.</param>
        /// <param name="days"><see cref="double"/> that contains the number of days.</param>
        public void Set(TravelRateTableSnapshot.DestinationElementSnapshot element, short people = 1, double days = 1)
        {
            this.element= element;
            this.People = people;
            this.Days = days;
            this.resultCache = null;
            // Once cleared, GetExpenseEstimate returns null until the estimate-based Set runs
            // again.
            this.travelEstimate = null;
        }
        /// <summary>
        /// Set the current <see cref="TimeFrame"/> of the proposal.
        /// </summary>
        /// <param name="timeFrame">Time frame</param>
        public void SetTimeFrame(TimeFrame timeFrame)
        {
            this.timeFrame = timeFrame;
        }



        /// <summary>
        /// Set proposal properties
        /// </summary>
        /// <param name="proposalStart"> Proposal start </param>
        /// <param name="proposalEnd"> Proposal end </param>
        /// <param name="fiscalOffset"> Fiscal offset </param>
        public void SetProposalProperties(DateTime proposalStart, DateTime proposalEnd, int fiscalOffset)
        {
            this.proposalPeriod = new Period(proposalStart, proposalEnd, TimeUnit.Day);
            this.fiscalOffset = fiscalOffset;
        }

        /// <summary>
        /// Gets the <see cref="short"/> of the people.
        /// </summary>
        /// <returns>A <see cref="short"/> that contains the number of the people.</returns>
        internal short People { get; private set; }
        
        /// <summary>
        /// Gets the <see cref="double"/> of the days.
        /// </summary>
        /// <returns>A <see cref="double"/> that contains the days.</returns>
        internal double Days { get; private set; }

        /// <summary>
        /// Costs one trip: every expense of the library, with the element's rates for it and the
        /// estimate's entered values when an estimate was set.
        /// </summary>
        public TravelEstimateCostInfo GetCostInfo()
        {
            if (this.resultCache != null)
            {
                return this.resultCache;
            }

            var result = new TravelEstimateCostInfo { People = this.People, Days = this.Days };

            this.expenseCostCalculator.SetTimeFrame(this.timeFrame);
            if (this.proposalPeriod != null)
            {
                this.expenseCostCalculator.SetProposalProperties(this.proposalPeriod.StartDate, this.proposalPeriod.EndDate, this.fiscalOffset);
            }

            foreach (var definition in this.expenseLibrary.ExpenseDefinitions)
            {
                var elementExpense = this.element?.ElementExpenses.FirstOrDefault(e => e.ExpenseId == definition.Id);

                this.expenseCostCalculator.Set(this.GetExpenseEstimate(definition.Id), elementExpense, definition, this.People, this.Days);
                result.AddExpense(this.expenseCostCalculator.GetCostInfo());
            }

            return this.resultCache = result;
        }

        /// <summary>
        /// Get <see cref="TravelEstimateExpenseSnapshot"/> of the travel estimate based on the <paramref name="expense"/>.
        /// </summary>
        internal TravelEstimateExpenseSnapshot GetExpenseEstimate(EntityId expense)
        {
            // Without an estimate, meaning Set was called with only element, people and days,
            // there are no per-expense entries to match.
            if (this.travelEstimate == null)
            {
                return null;
            }

            return this.travelEstimate.Expenses.FirstOrDefault(e => e.ExpenseId== expense);
        }
    }
}
