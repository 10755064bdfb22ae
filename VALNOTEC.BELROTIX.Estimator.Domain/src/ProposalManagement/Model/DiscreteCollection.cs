namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class DiscreteCollection : IEnumerable<SpreadValue>
    {
        /// <summary>
        /// A SortedDictionary keyed by SpreadValue.Position, so enumeration, First and Last always
        /// follow ascending position order.
        /// </summary>
        IDictionary<int, SpreadValue> values;

        public DiscreteCollection(IEnumerable<SpreadValue> values = null)
        {
            // A null argument becomes an empty set; a duplicate Position makes Add throw
            // ArgumentException.
            values =values?? Enumerable.Empty<SpreadValue>();
            this.values = new SortedDictionary<int, SpreadValue>();
            foreach (var value in values) this.values.Add(value.Position, value);
        }
        public int Count
        {
            get { return values.Count; }
        }
        public SpreadValue this[int position]
        {
            get
            {
                return GetValue(position);
            }
        }

        public double Amount
        {
            get
            {
                return GetAmount();
            }
        }

        double GetAmount()
        {
            // An empty collection yields 0.
            var total = 0D;
            foreach (var spread in values)
            {
                total += spread.Value.Value;
            }
            return total;
        }

        SpreadValue GetValue(int position)
        {
            // Negative positions throw, but a missing non-negative position returns null instead
            // of throwing.
            if (position < 0) throw new IndexOutOfRangeException("position");
            SpreadValue current = null;
            values.TryGetValue(position, out current);
            return current;
        }

        public void Update(SpreadValue value)
        {
            SpreadValue current = null;

            // An existing entry is replaced by what current.Update returns for the new value; an
            // unknown position is stored as given.
            if (values.TryGetValue(value.Position, out current))
            {
                values[value.Position] = current.Update(value.Value);
            }
            else
            {
                values.Add(value.Position, value);
            }
        }

        public void Remove(int position)
        {
            if (position < 0) throw new ArgumentOutOfRangeException("position");
            values.Remove(position);
        }

        public void AdjustPositions(int offset, int duration)
        {
            // The validation runs even when offset is zero, so a zero offset still throws if any
            // key is at or beyond duration.
            if (duration < 1) throw new IndexOutOfRangeException("duration");
            if (values.Keys.Count == 0)
            {
                return;
            }

            // A positive offset checks only the highest key against duration, and a negative one
            // only the lowest key against zero. For example, with keys {2,5}, offset 3 and
            // duration 10, 5+3=8 passes and the keys become {5,8}; with offset -3, 2<3 throws.
            if (HasValuesOutsideOf(offset, duration))
            {
                throw new InvalidOperationException("Discrete values outside of duration");
            }

            if (offset == 0) return;

            // Entries are copied out before Clear because the dictionary is rebuilt with fresh
            // SpreadValue objects carrying the shifted keys.
            var _values = new Queue<SpreadValue>(values.Values);
            values.Clear();
            while (_values.Any())
            {
                var value = _values.Dequeue();
                var newKey = value.Position + offset;
                values.Add(newKey, new SpreadValue(newKey, value.Value));
            }
        }

        /// <summary>
        /// Unlike AdjustPositions, nothing here checks the shifted keys against duration.
        /// </summary>
        public void FlexShiftPositions(int offset, int duration, bool cutOutsidePeriodValues = false)
        {
            if (duration < 1) throw new IndexOutOfRangeException("duration");
            if (values.Keys.Count == 0 || offset == 0)
            {
                return;
            }

            var _values = new Queue<SpreadValue>(values.Values);
            values.Clear();
            while (_values.Any())
            {
                var value = _values.Dequeue();
                var newKey = value.Position + offset;

                // With cutting on, entries whose new key is below zero are dropped, while keys at
                // or past duration are kept.
                if (newKey < 0 & cutOutsidePeriodValues) continue;

                // Without cutting and with |offset| below duration, |offset| is added again. For
                // example, position 4 with offset -2 gives 2 and then 4, while offset 3 gives 7
                // and then 10.
                if (!cutOutsidePeriodValues && Math.Abs(offset) < duration)
                    newKey += Math.Abs(offset);

                values.Add(newKey, new SpreadValue(newKey, value.Value));
            }
        }

        bool HasValuesOutsideOf(int offset, int duration)
        {
            // Relies on sorted keys and on the caller having ruled out an empty collection, since
            // First and Last throw on empty.
            if (offset >= 0)
            {
                return (values.Keys.Last() + offset >= duration);
            }
            else
            {
                return (values.Keys.First() < Math.Abs(offset));
            }
        }

        public void Clear()
        {
            values.Clear();
        }

        public void ClearOutside(int constrainDelta, int duration)
        {
            if (!values.Any()) return;

            // Entries in [constrainDelta, constrainDelta+duration) are kept and rebased to start
            // at 0. For example, delta 2, duration 3 and keys {1,2,4,5} give {0,2}.
            var rightLimit = constrainDelta + duration;
            var leftLimit = constrainDelta;

            var _values = new Queue<SpreadValue>(
                values.Values.Where(v => v.Position >= leftLimit && v.Position < rightLimit)
                );

            values.Clear();
            while (_values.Any())
            {
                var value = _values.Dequeue();
                var newKey = value.Position - constrainDelta;
                values.Add(newKey, new SpreadValue(newKey, value.Value));
            }
        }

        public SpreadValue GetFirstDiscrete()
        {
            // Returns the lowest position and throws InvalidOperationException when empty, as
            // GetLastDiscete does for the highest.
            return this.values.Values.First();
        }

        public SpreadValue GetLastDiscete()
        {
            return this.values.Values.Last();
        }

        /// <summary>
        /// Both interface enumerators forward here, yielding values in ascending position order.
        /// </summary>
        IEnumerator<SpreadValue> GetEnumerator()
        {
            return values.Values.GetEnumerator();
        }
        IEnumerator<SpreadValue> IEnumerable<SpreadValue>.GetEnumerator()
        {
            return GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
