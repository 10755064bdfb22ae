/*
 * Holds an optional default rate and a list of period rates, and converts between this domain
 * form, RateInfoSnapshot and RateInfoSyncDTO through the nested Factory. The constructor is
 * private, so instances are built only through Factory. Equals compares the default rate,
 * including whether one is set at all, and compares the rates as an unordered collection.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Represents a collection of rates and an optional default rate.
    /// </summary>
    public sealed class RateInfo : System.IEquatable<RateInfo>
    {
        private double? defaultRate;
        private IList<Rate> rates;

        private RateInfo(double? defaultRate, IList<Rate> rates)
        {
            this.defaultRate = defaultRate;
            this.rates = rates;
        }

        public double? DefaultRate => this.defaultRate;

        public IList<Rate> Rates => this.rates;

        public RateInfoSnapshot GetSnapshot()
        {
            return new RateInfoSnapshot
            {
                DefaultRate = this.defaultRate,
                Rates = this.rates.Select(r => r.GetSnapshot()).ToList()
            };
        }

        public bool Equals(RateInfo other)
        {
            if (other is null) return false;

            if (object.ReferenceEquals(this, other)) return true;

            // GetValueOrDefault alone would make null and 0 equal. The HasValue check keeps them
            // apart, so null against 0.0 is unequal while null against null is equal.
            return this.defaultRate.GetValueOrDefault() == other.defaultRate.GetValueOrDefault() &&
                   this.defaultRate.HasValue == other.defaultRate.HasValue &&
                   AreEquals(this.rates, other.rates);
        }

        #region Helper method

        static bool AreEquals<T>(IList<T> x, IList<T> y, IEqualityComparer<T> valueComparer = default)
        {
            if (object.ReferenceEquals(x, y)) { return true; }

            if (x is null || y is null) { return false; }

            if (x.Count != y.Count) { return false; }

            valueComparer = valueComparer ?? EqualityComparer<T>.Default;

            // Taking the set difference in both directions ignores order and multiplicity. With
            // equal counts, [a, a, b] and [a, b, b] give empty differences both ways and so
            // compare equal.
            return !x.Except(y, valueComparer).Any() && !y.Except(x, valueComparer).Any();
        }

        #endregion

        #region Factories

        public static class Factory
        {
            /// <summary>
            /// Stores the caller's list reference as it is, so later edits to that list show
            /// through Rates. CopyFrom builds fresh Rate objects instead.
            /// </summary>
            public static RateInfo Create(double? defaultRate, IList<Rate> rates)
            {
                return new RateInfo(defaultRate, rates);
            }

            public static RateInfo CreateFrom(RateInfoSnapshot snapshot)
            {
                // Only a null snapshot itself yields null. A snapshot whose Rates is null makes
                // the foreach below throw NullReferenceException.
                if (snapshot == null) { return null; }

                List<Rate> rates = new List<Rate>();
                foreach (var rate in snapshot.Rates)
                {
                    rates.Add(new Rate(rate.Period, rate.Value, rate.IsOverride));
                }

                return new RateInfo(snapshot.DefaultRate, rates);
            }

            public static RateInfo CopyFrom(RateInfo source)
            {
                if (source == null) { return null; }

                List<Rate> rates = new List<Rate>();
                foreach (var rate in source.Rates)
                {
                    rates.Add(new Rate(rate.Period, rate.Value, rate.IsOverride));
                }

                return new RateInfo(source.DefaultRate, rates);
            }

            public static RateInfo CreateFrom(RateInfoSyncDTO dto)
            {
                if (dto == null) { return null; }

                List<Rate> rates = new List<Rate>();
                foreach (var item in dto.Rates)
                {
                    // Each entry's Key becomes the Period, and its Value supplies both the rate
                    // and the override flag.
                    rates.Add(new Rate(item.Key, item.Value.Rate, item.Value.IsOverride));
                }

                return new RateInfo(dto.DefaultRate, rates);
            }
        }

        #endregion
    }
}
