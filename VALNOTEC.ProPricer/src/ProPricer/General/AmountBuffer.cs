using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.General
{
    /// <summary>
    /// Amounts by time frame, kept in time order. Copies share the amounts until one is cloned.
    /// The changing methods return true when the amounts changed.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Count = {Count}")]
    public struct AmountBuffer : IEnumerable<KeyValuePair<TimeFrame, double>>, IEquatable<AmountBuffer>
    {
        private List<KeyValuePair<TimeFrame, double>> items;

        public AmountBuffer(int capacity)
        {
            items = new List<KeyValuePair<TimeFrame, double>>(capacity);
        }

        private List<KeyValuePair<TimeFrame, double>> Items => items ?? (items = new List<KeyValuePair<TimeFrame, double>>());

        public int Count => items == null ? 0 : items.Count;

        public KeyValuePair<TimeFrame, double> this[int index] => items[index];

        /// <summary>
        /// The amount stored for the time frame, or null when there is none; setting null removes it.
        /// </summary>
        public double? this[TimeFrame period]
        {
            get
            {
                int index = IndexOf(period);
                return index < 0 ? (double?)null : items[index].Value;
            }
            set { SetAmount(period, value); }
        }

        /// <summary>
        /// From the first to the last time frame stored; undefined when nothing is stored.
        /// </summary>
        public TimePeriod Period
        {
            get
            {
                if (Count == 0)
                    return TimePeriod.Undefined;
                TimeFrame start = items[0].Key;
                return new TimePeriod(start.Unit, start, items[items.Count - 1].Key);
            }
        }

        public IEnumerable<TimeFrame> Periods
        {
            get
            {
                for (int i = 0; i < Count; i++)
                    yield return items[i].Key;
            }
        }

        public bool Any() => Count != 0;

        public bool Contains(TimeFrame period) => IndexOf(period) >= 0;

        public bool AnyInside(TimePeriod period)
        {
            for (int i = 0; i < Count; i++)
                if (period.Includes(items[i].Key))
                    return true;
            return false;
        }

        public bool AnyOutside(TimePeriod period)
        {
            for (int i = 0; i < Count; i++)
                if (!period.Includes(items[i].Key))
                    return true;
            return false;
        }

        public double GetTotalAmount()
        {
            double total = 0.0;
            for (int i = 0; i < Count; i++)
                total += items[i].Value;
            return total;
        }

        /// <summary>
        /// Sums the time frames of the period one by one; a frame without an amount counts as
        /// defaultValue.
        /// </summary>
        public double GetTotalAmount(TimePeriod period, double defaultValue)
        {
            if (!period.HasLimits)
                return 0.0;
            double total = 0.0;
            for (TimeFrame frame = period.Start.Value; frame.CompareTo(period.End.Value) <= 0; frame = frame.Shift(1))
                total += this[frame] ?? defaultValue;
            return total;
        }

        /// <summary>
        /// A time frame already stored throws ArgumentException.
        /// </summary>
        public void Add(TimeFrame period, double amount)
        {
            int index = BinarySearch(period);
            if (index >= 0)
                throw new ArgumentException(null, nameof(period));
            Items.Insert(~index, new KeyValuePair<TimeFrame, double>(period, amount));
        }

        public bool SetAmount(TimeFrame period, double amount)
        {
            int index = BinarySearch(period);
            if (index >= 0)
            {
                if (items[index].Value == amount)
                    return false;
                items[index] = new KeyValuePair<TimeFrame, double>(period, amount);
                return true;
            }
            Items.Insert(~index, new KeyValuePair<TimeFrame, double>(period, amount));
            return true;
        }

        /// <summary>
        /// A null amount removes the time frame.
        /// </summary>
        public bool SetAmount(TimeFrame period, double? amount)
        {
            return amount.HasValue ? SetAmount(period, amount.Value) : Remove(period);
        }

        /// <summary>
        /// Sets the amount of the entry at the index.
        /// </summary>
        public void SetAmount(int index, double amount)
        {
            items[index] = new KeyValuePair<TimeFrame, double>(items[index].Key, amount);
        }

        public bool Remove(TimeFrame period)
        {
            int index = IndexOf(period);
            if (index < 0)
                return false;
            items.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public bool Clear()
        {
            if (Count == 0)
                return false;
            items.Clear();
            return true;
        }

        /// <summary>
        /// Removes the time frames inside the period.
        /// </summary>
        public bool Clear(TimePeriod period)
        {
            return RemoveWhere(frame => period.Includes(frame));
        }

        /// <summary>
        /// Removes the time frames outside the period.
        /// </summary>
        public bool ClearOutside(TimePeriod period)
        {
            return RemoveWhere(frame => !period.Includes(frame));
        }

        /// <summary>
        /// Moves every time frame by the given number of units.
        /// </summary>
        public bool ApplyOffset(int offset)
        {
            if (offset == 0 || Count == 0)
                return false;
            for (int i = 0; i < items.Count; i++)
                items[i] = new KeyValuePair<TimeFrame, double>(items[i].Key.Shift(offset), items[i].Value);
            return true;
        }

        public void ApplyFactor(double factor)
        {
            for (int i = 0; i < Count; i++)
                items[i] = new KeyValuePair<TimeFrame, double>(items[i].Key, items[i].Value * factor);
        }

        public void ApplyFactor(TimeFrame period, double factor)
        {
            int index = IndexOf(period);
            if (index >= 0)
                items[index] = new KeyValuePair<TimeFrame, double>(period, items[index].Value * factor);
        }

        public AmountBuffer Clone()
        {
            var clone = new AmountBuffer();
            if (items != null)
                clone.items = new List<KeyValuePair<TimeFrame, double>>(items);
            return clone;
        }

        public bool Equals(AmountBuffer other)
        {
            if (Count != other.Count)
                return false;
            for (int i = 0; i < Count; i++)
                if (items[i].Key != other.items[i].Key || items[i].Value != other.items[i].Value)
                    return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is AmountBuffer && Equals((AmountBuffer)obj);
        }

        public override int GetHashCode()
        {
            return Count == 0 ? 0 : items[0].Key.GetHashCode() ^ Count;
        }

        public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return items[i];
        }

        /// <summary>
        /// The stored amounts inside the period, in ascending order.
        /// </summary>
        public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator(TimePeriod period)
        {
            for (int i = 0; i < Count; i++)
                if (period.Includes(items[i].Key))
                    yield return items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int IndexOf(TimeFrame period)
        {
            int index = BinarySearch(period);
            return index < 0 ? -1 : index;
        }

        private int BinarySearch(TimeFrame period)
        {
            int low = 0, high = Count - 1;
            while (low <= high)
            {
                int middle = low + ((high - low) >> 1);
                int order = items[middle].Key.CompareTo(period);
                if (order == 0)
                    return middle;
                if (order < 0)
                    low = middle + 1;
                else
                    high = middle - 1;
            }
            return ~low;
        }

        private bool RemoveWhere(Predicate<TimeFrame> match)
        {
            return items != null && items.RemoveAll(item => match(item.Key)) != 0;
        }
    }
}
