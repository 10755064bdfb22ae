/*
 * Keeps the burden rates and burden caps of one burden pool in a rate table element, each as a map
 * keyed by a time period plus an element position. BurdenRateBuffer and BurdenCapBuffer are value
 * wrappers around such maps and offer the same lookup, cloning and remapping operations. When an
 * algorithm's element order changes, Update moves each entry to its new position, drops entries
 * whose new position is negative and sums entries that land on the same key. To do this it borrows
 * a scratch map held by the AlgorithmChangedContext and hands a map back to it. Cloning the
 * element clones both maps.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections;
using System.Collections.Generic;
using P = VALNOTEC.ProPricer.General.PPMath;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	internal struct BurdenRateBuffer
	{
		private MapBuffer<TimephasedBurdenCostPosition, double> rates;

		public BurdenRateBuffer(int capacity)
		{
			rates = new MapBuffer<TimephasedBurdenCostPosition, double>(capacity, KeyComparer.Instance);
		}

		public int Count => rates.Count;

		public MapBuffer<TimephasedBurdenCostPosition, double>.Enumerator GetEnumerator()
		{
			return rates.GetEnumerator();
		}

		public double this[TimephasedBurdenCostPosition key]
		{
			get => rates[key];
			set => rates[key] = value;
		}

		public KeyValuePair<TimephasedBurdenCostPosition, double> GetAt(int index)
		{
			return rates.GetAt(index);
		}

		public bool Contains(KeyValuePair<TimephasedBurdenCostPosition, double> item)
		{
			return rates.Contains(item);
		}

		public bool TryGetValue(TimephasedBurdenCostPosition key, out double value)
		{
			return rates.TryGetValue(key, out value);
		}

		public void Add(TimephasedBurdenCostPosition key, double value)
		{
			rates.Add(key, value);
		}

		public bool Remove(TimephasedBurdenCostPosition key)
		{
			return rates.Remove(key);
		}

		public void Clear()
		{
			rates.Clear();
		}

		public void EnsureCapacity(int minCapacity)
		{
			rates.EnsureCapacity(minCapacity);
		}

		/// <summary>
		/// Returns the entries for one period across all element positions.
		/// </summary>
		public IEnumerable<KeyValuePair<TimephasedBurdenCostPosition, double>> FindAll(TimeFrame period)
		{
			return rates.FindAll(item => item.Key.Period == period);
		}

		public bool Equals(BurdenRateBuffer other)
		{
			return rates.Equals(other.rates);
		}

		public BurdenRateBuffer Clone()
		{
			return new BurdenRateBuffer { rates = rates.Clone() };
		}

		/// <summary>
		/// Returns true when any position changed. For example, with rates {(P,0):2, (P,1):3} and
		/// positions 0→1 and 1→1, the map becomes {(P,1):5}, the two values summed through P.Fix,
		/// and the method returns true.
		/// </summary>
		internal bool Update(AlgorithmChangedContext context)
		{
			if (rates.Count == 0)
				return false;

			var cache = context.burdenRateBuffer;
			// A scratch map with zero capacity has never been allocated, so one sized to this
			// buffer is created and stored in the context for later calls.
			if (cache.rates.Capacity == 0)
				context.burdenRateBuffer = cache = new BurdenRateBuffer(rates.Count);

			var anyReordered = false;
			foreach (var pair in rates)
			{
				var key = pair.Key;
				// A negative new position drops the entry; any new position that differs from the
				// old one marks the buffer as reordered.
				var newPosition = context.Info.GetNewInputElementPosition(key.Position);
				if (newPosition != pair.Key.Position)
					anyReordered = true;

				if (newPosition >= 0)
				{
					key = new TimephasedBurdenCostPosition(key.Period, newPosition);
					// Several old positions may map to one new position, so a key already in the
					// scratch map has its value summed instead of being added a second time.
					var cacheIndex = cache.rates.IndexOfKey(key);
					if (cacheIndex < 0)
					{
						cache.Add(key, pair.Value);
					}
					else
					{
						cache.rates.SetValueAt(cacheIndex,
							P.Fix(cache.rates.GetAt(cacheIndex).Value + pair.Value));
					}
				}
			}

			// With no change the rebuilt map matches the current one, so the current map stays;
			// the local copy's map is written back because cache is a copy of the context's
			// struct.
			if (!anyReordered)
			{
				context.burdenRateBuffer.rates = cache.rates;
			}
			else
			{
				// Otherwise the maps trade places: the rebuilt map becomes this buffer's, and the
				// old one becomes the context's scratch map.
				context.burdenRateBuffer.rates = rates;
				rates = cache.rates;
			}

			// The scratch map is emptied in both branches, so the next Update finds it empty.
			context.burdenRateBuffer.rates.Clear();
			return anyReordered;
		}

		/// <summary>
		/// Hashes on the period alone, so every position of one period shares a bucket, while
		/// equality still compares whole keys.
		/// </summary>
		private class KeyComparer : IEqualityComparer<TimephasedBurdenCostPosition>
		{
			private KeyComparer() { }

			public bool Equals(TimephasedBurdenCostPosition x, TimephasedBurdenCostPosition y)
			{
				return x.Equals(y);
			}

			public int GetHashCode(TimephasedBurdenCostPosition obj)
			{
				return obj.Period.GetHashCode();
			}

			public static readonly KeyComparer Instance = new KeyComparer();
		}
	}

	/// <summary>
	/// Same layout and remapping as BurdenRateBuffer, but holds cap values, maps positions through
	/// GetNewCapElementPosition and also exposes SetValueAt.
	/// </summary>
	internal struct BurdenCapBuffer
	{
		private MapBuffer<TimephasedBurdenCostPosition, double> caps;

		public BurdenCapBuffer(int capacity)
		{
			caps = new MapBuffer<TimephasedBurdenCostPosition, double>(capacity, KeyComparer.Instance);
		}

		public int Count => caps.Count;

		public MapBuffer<TimephasedBurdenCostPosition, double>.Enumerator GetEnumerator()
		{
			return caps.GetEnumerator();
		}

		public double this[TimephasedBurdenCostPosition key]
		{
			get => caps[key];
			set => caps[key] = value;
		}

		public KeyValuePair<TimephasedBurdenCostPosition, double> GetAt(int index)
		{
			return caps.GetAt(index);
		}

		public void SetValueAt(int index, double value)
		{
			caps.SetValueAt(index, value);
		}

		public bool Contains(KeyValuePair<TimephasedBurdenCostPosition, double> item)
		{
			return caps.Contains(item);
		}

		public bool TryGetValue(TimephasedBurdenCostPosition key, out double value)
		{
			return caps.TryGetValue(key, out value);
		}

		public void Add(TimephasedBurdenCostPosition key, double value)
		{
			caps.Add(key, value);
		}

		public bool Remove(TimephasedBurdenCostPosition key)
		{
			return caps.Remove(key);
		}

		public void Clear()
		{
			caps.Clear();
		}

		public void EnsureCapacity(int minCapacity)
		{
			caps.EnsureCapacity(minCapacity);
		}

		public IEnumerable<KeyValuePair<TimephasedBurdenCostPosition, double>> FindAll(TimeFrame period)
		{
			return caps.FindAll(item => item.Key.Period == period);
		}

		public bool Equals(BurdenCapBuffer other)
		{
			return caps.Equals(other.caps);
		}

		public BurdenCapBuffer Clone()
		{
			return new BurdenCapBuffer { caps = caps.Clone() };
		}

		internal bool Update(AlgorithmChangedContext context)
		{
			if (caps.Count == 0)
				return false;

			var cache = context.burdenCapBuffer;
			if (cache.caps.Capacity == 0)
				context.burdenCapBuffer = cache = new BurdenCapBuffer(caps.Count);

			var anyReordered = false;
			foreach (var pair in caps)
			{
				var key = pair.Key;
				var newPosition = context.Info.GetNewCapElementPosition(key.Position);
				if (newPosition != pair.Key.Position)
					anyReordered = true;

				if (newPosition >= 0)
				{
					key = new TimephasedBurdenCostPosition(key.Period, newPosition);
					var cacheIndex = cache.caps.IndexOfKey(key);
					if (cacheIndex < 0)
					{
						cache.Add(key, pair.Value);
					}
					else
					{
						cache.caps.SetValueAt(cacheIndex,
							P.Fix(cache.caps.GetAt(cacheIndex).Value + pair.Value));
					}
				}
			}

			if (!anyReordered)
			{
				context.burdenCapBuffer.caps = cache.caps;
			}
			else
			{
				context.burdenCapBuffer.caps = caps;
				caps = cache.caps;
			}

			context.burdenCapBuffer.caps.Clear();
			return anyReordered;
		}

		private class KeyComparer : IEqualityComparer<TimephasedBurdenCostPosition>
		{
			private KeyComparer() { }

			public bool Equals(TimephasedBurdenCostPosition x, TimephasedBurdenCostPosition y)
			{
				return x.Equals(y);
			}

			public int GetHashCode(TimephasedBurdenCostPosition obj)
			{
				return obj.Period.GetHashCode();
			}

			public static readonly KeyComparer Instance = new KeyComparer();
		}
	}

    public sealed class BurdenRateTableElementDataBuffer : BODataBuffer
	{
		private BurdenPool burdenPool;
		internal TimeFrame? EffectiveDate;
		/// <summary>
		/// Both maps start empty with zero capacity.
		/// </summary>
		internal BurdenRateBuffer Rates = new BurdenRateBuffer(0);
		internal BurdenCapBuffer Caps = new BurdenCapBuffer(0);

		internal BurdenPool BurdenPool
		{
			get => burdenPool;
			set => this.SetReferenceField(ref burdenPool, value);
		}

		private BurdenRateTableElementDataBuffer() { }

		protected override void InitializeClone()
		{
			base.InitializeClone();
			// After the base step, both maps are replaced with their own clones, so this clone
			// holds maps of its own.
			Rates = Rates.Clone();
			Caps = Caps.Clone();
		}
	}
}
