/*
 * Holds one expense line of a travel estimate: an expense id, up to three quantity/rate pairs and
 * a fee, created only through the nested Factory. Lines are identified by expense id alone, so two
 * lines for the same expense are equal whatever their amounts. State changes through the Update
 * methods and round-trips through a snapshot, where CreateFrom rebuilds the line and then applies
 * the fee separately because the constructor has no fee parameter.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelEstimateExpense : IEquatable<TravelEstimateExpense>
    {
        /// <summary>
        /// Private so instances come only from Factory; Quantity is required, while the rate and
        /// the second and third pairs default to null.
        /// </summary>
        private TravelEstimateExpense(
            EntityId expense,
            double quantity,
            double? rate = null,
            double? quantity2 = null, double? rate2 = null,
            double? quantity3 = null, double? rate3 = null)
        {
            // A null expense id throws here, so every instance, including those rebuilt from
            // snapshots, has an id for equality and hashing.
            this.Expense = expense ?? throw new ArgumentNullException(nameof(expense));
            this.Quantity = quantity;
            this.Rate = rate;
            this.Quantity2 = quantity2;
            this.Rate2 = rate2;
            this.Quantity3 = quantity3;
            this.Rate3 = rate3;
        }

        public EntityId Expense { get; private set; }

        public double Quantity { get; private set; }

        public double? Rate { get; private set; }

        public double? Quantity2 { get; private set; }

        public double? Rate2 { get; private set; }

        public double? Quantity3 { get; private set; }

        public double? Rate3 { get; private set; }

        /// <summary>
        /// Fee starts null and is set only through UpdateFee.
        /// </summary>
        public double? Fee { get; private set; }

        /// <summary>
        /// Assigning an equal value is skipped; the quantity and fee updaters return nothing, so
        /// callers cannot tell whether anything changed.
        /// </summary>
        public void UpdateQuantity(double quantity)
        {
            if (this.Quantity == quantity)
            {
                return;
            }

            this.Quantity = quantity;
        }

        /// <summary>
        /// The rate updaters report a change: setting Rate from 5 to 5 returns false, from 5 to
        /// null returns true, and from null to null returns false.
        /// </summary>
        public bool UpdateRate(double? rate)
        {
            if (this.Rate == rate)
            {
                return false;
            }

            this.Rate = rate;

            return true;
        }

        public void UpdateQuantity2(double? quantity2)
        {
            if (this.Quantity2 == quantity2)
            {
                return;
            }

            this.Quantity2 = quantity2;
        }

        public bool UpdateRate2(double? rate2)
        {
            if (this.Rate2 == rate2)
            {
                return false;
            }

            this.Rate2 = rate2;

            return true;
        }

        public void UpdateQuantity3(double? quantity3)
        {
            if (this.Quantity3 == quantity3)
            {
                return;
            }

            this.Quantity3 = quantity3;
        }

        public bool UpdateRate3(double? rate3)
        {
            if (this.Rate3 == rate3)
            {
                return false;
            }

            this.Rate3 = rate3;

            return true;
        }

        public void UpdateFee(double? fee)
        {
            if (this.Fee == fee)
            {
                return;
            }

            this.Fee = fee;
        }

        /// <summary>
        /// Copies every field, including Fee, so CreateFrom can restore an identical line.
        /// </summary>
        public TravelEstimateExpenseSnapshot GetSnapshot()
        {
            return new TravelEstimateExpenseSnapshot
            {
                ExpenseId = this.Expense.Value,
                Quantity = this.Quantity,
                Rate = this.Rate,
                Quantity2 = this.Quantity2,
                Rate2 = this.Rate2,
                Quantity3 = this.Quantity3,
                Rate3 = this.Rate3,
                Fee = this.Fee
            };
        }

        public override string ToString()
        {
            return this.Expense.Value.ToString();
        }

        /// <summary>
        /// Hashes only Expense, matching Equals, so a set or dictionary treats lines with the same
        /// expense id but different amounts as duplicates.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Expense.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as TravelEstimateExpense);
        }

        public bool Equals(TravelEstimateExpense other)
        {
            if (other is null)
            {
                return false;
            }

            // Compares ids with EntityId's == operator; quantities, rates and fee are ignored.
            return this.Expense == other.Expense;
        }

        public static class Factory
        {
            public static TravelEstimateExpense Create(
                EntityId expense,
                double quantity,
                double? rate = null,
                double? quantity2 = null, double? rate2 = null,
                double? quantity3 = null, double? rate3 = null)
            {
                return new TravelEstimateExpense(expense, quantity, rate, quantity2, rate2, quantity3, rate3);
            }

            public static TravelEstimateExpense CreateFrom(TravelEstimateExpenseSnapshot snapshot)
            {
                if (snapshot is null)
                {
                    throw new System.ArgumentNullException(nameof(snapshot));
                }

                var result = new TravelEstimateExpense(
                    snapshot.ExpenseId,
                    snapshot.Quantity,
                    snapshot.Rate,
                    snapshot.Quantity2,
                    snapshot.Rate2,
                    snapshot.Quantity3,
                    snapshot.Rate3);

                // Applied after construction because the constructor takes no fee; a null snapshot
                // fee leaves Fee null.
                result.UpdateFee(snapshot.Fee);

                return result;
            }
        }
    }
}
