/*
 * Holds the rates that belong to one named indirect element, with value equality that treats the
 * rate list as a set. The nested Factory builds instances from raw values, from a persisted
 * snapshot, from a sync DTO or as a copy of another instance. GetSnapshot maps an instance back to
 * the snapshot shape.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class IndirectRateInfo : IEquatable<IndirectRateInfo>
    {
        private StandardName indirectElement;
        private IList<Rate> rates;

        private IndirectRateInfo(
            StandardName indirectElement,
            IEnumerable<Rate> rates)
        {
            this.indirectElement = indirectElement
                ?? throw new ArgumentNullException(nameof(indirectElement));

            // Rates are copied into a new list, so the caller's sequence is read once, and a null
            // sequence becomes an empty list.
            rates = rates ?? Enumerable.Empty<Rate>();
            this.rates = new List<Rate>();
            foreach (var rate in rates)
            {
                this.rates.Add(rate);
            }
        }

        public StandardName IndirectElement
            => this.indirectElement;

        /// <summary>
        /// Exposes the internal list itself, so callers can add or remove rates on this instance.
        /// </summary>
        public IList<Rate> Rates
            => this.rates;

        public IndirectRateInfoSnapshot GetSnapshot()
            => new IndirectRateInfoSnapshot
            {
                IndirectElement = this.indirectElement.Value,
                Rates = this.rates.Select(r => r.GetSnapshot()).ToList()
            };

        public bool Equals(IndirectRateInfo other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Rate lists compare regardless of order, so [a, b] equals [b, a].
            return indirectElement == other.indirectElement &&
                    AreEquals(this.rates, other.rates);
        }

        private static bool AreEquals<T>(IList<T> x, IList<T> y, IEqualityComparer<T> valueComparer = null)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            // Equal counts plus empty set differences in both directions decide equality, so
            // duplicates are not counted: [a, a, b] and [a, b, b] both have 3 items and no
            // differences, so they compare equal.
            if (x.Count != y.Count)
                return false;

            valueComparer = valueComparer ?? EqualityComparer<T>.Default;

            return !x.Except(y, valueComparer).Any() &&
                !y.Except(x, valueComparer).Any();
        }

        public static class Factory
        {
            public static IndirectRateInfo Create(
                StandardName indirectElement,
                IEnumerable<Rate> rates)
            => new IndirectRateInfo(
                indirectElement,
                rates);

            public static IndirectRateInfo CreateFrom(IndirectRateInfoSnapshot snapshot)
            {
                if (snapshot is null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                // Each snapshot rate becomes a Rate built from its period, value and override
                // flag.
                var rates = snapshot.Rates.Select(r => new Rate(r.Period, r.Value, r.IsOverride));
                return new IndirectRateInfo(new StandardName(snapshot.IndirectElement), rates);
            }

            public static IndirectRateInfo CopyFrom(IndirectRateInfo source)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("snapshot");
                }

                // The copy gets its own list but holds the same Rate instances as the source.
                return new IndirectRateInfo(source.indirectElement, source.Rates);
            }

            public static IndirectRateInfo CreateFrom(IndirectRateInfoSyncDTO dto)
            {
                if(dto is null)
                {
                    throw new ArgumentNullException("snapshot");
                }

                // Each DTO entry's key becomes the rate period, and its value supplies the rate
                // and the override flag.
                var rates = dto.Rates.Select(r => new Rate(r.Key, r.Value.Rate, r.Value.IsOverride));
                return new IndirectRateInfo(new StandardName(dto.IndirectElement), rates);
            }
        }
    }
}
