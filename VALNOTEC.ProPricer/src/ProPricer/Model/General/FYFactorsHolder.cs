/*
 * Stores per-year double factors as one contiguous run in a deque, where slot i holds year
 * startYear + i and any year outside the run reads as zero. The indexer setter grows the run at
 * either end when a nonzero value falls outside it, filling gaps with zeros through InsertHelper.
 * When a value is cleared and the zero run around it reaches an end, that run is removed.
 * Enumeration skips zero slots, and Equals treats two empty holders as equal whatever their
 * startYear.
 */
using VALNOTEC.Core.Collections;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

namespace VALNOTEC.ProPricer.Model.General
{
	struct FYFactorsHolder : IEnumerable<KeyValuePair<int, double>>
	{
		private DequeBuffer<double> fyFactors;
		private int startYear;

		public double this[int year]
		{
			get
			{
				// Years before startYear or after the last stored year have no slot and read as
				// zero.
				if(fyFactors.Count == 0 || year < startYear || startYear + fyFactors.Count - 1 < year)
					return 0;
				return fyFactors[year - startYear];
			}
			set
			{
				if(fyFactors.Count == 0)
				{
					if(value == 0)
						return;
					startYear = year;
					fyFactors.Add(value);
					return;
				}

				int index = year - startYear;
				if(index < 0)
				{
					if(value == 0)
						return;
					// Example: startYear 2020, set 2017 gives index -3, so value, 0, 0 are
					// inserted before 2020.
					if(index < -1)
						fyFactors.InsertRange(0, new InsertHelper(value, -index, true));
					else
						fyFactors.Insert(0, value);
					startYear = year;
					return;
				}

				if(fyFactors.Count <= index)
				{
					if(value == 0)
						return;
					// Example: years 2020 and 2021 stored, set 2024 gives index 4, so 3 items (0,
					// 0, value) are added.
					if(fyFactors.Count < index)
						fyFactors.AddRange(new InsertHelper(value, index + 1 - fyFactors.Count, false));
					else
						fyFactors.Add(value);
					return;
				}

				// Clearing a nonzero slot scans outward over neighbouring zeros to find the whole
				// zero run around it.
				if(fyFactors[index] != 0 && value == 0)
				{
					int startEmptyIndex = index;
					do startEmptyIndex--;
					while(startEmptyIndex >= 0 && fyFactors[startEmptyIndex] == 0);

					int endEmptyIndex = index;
					do endEmptyIndex++;
					while(endEmptyIndex < fyFactors.Count && fyFactors[endEmptyIndex] == 0);

					// Each loop stops one slot past the zero run, so these steps bring both
					// indices back onto its bounds.
					startEmptyIndex++;
					endEmptyIndex--;

					// Example: [1, 0, 5] with index 2 cleared gives bounds 1..2, which touch the
					// end, leaving [1].
					if(startEmptyIndex == 0 || endEmptyIndex == fyFactors.Count - 1)
					{
						int count = endEmptyIndex - startEmptyIndex + 1;
						fyFactors.RemoveRange(startEmptyIndex, count);
						if(startEmptyIndex == 0)
							startYear += count;
						return;
					}
				}

				fyFactors[index] = value;
			}
		}
		public void Clear()
		{
			fyFactors.Clear();
		}
		public int Count
		{
			get
			{
				int count = 0;
				foreach(double factor in fyFactors)
					if(factor != 0)
						count++;
				return count;
			}
		}
		public bool ContainsFactors
		{
			get { return fyFactors.Count != 0; }
		}
		public FYFactorsHolder Clone()
		{
			return new FYFactorsHolder { fyFactors = fyFactors.Clone(), startYear = startYear };
		}
		internal IEnumerable<(short Year, double Factor)> GetFactors()
		{
			for(short i = 0; i < fyFactors.Count; i++)
			{
				double factor = fyFactors[i];
				if(factor != 0)
					yield return ((short)(startYear + i), factor);
			}
		}
		public bool Equals(FYFactorsHolder other)
		{
			// Two empty holders are equal here even when their startYear values differ.
			if(!ContainsFactors && !other.ContainsFactors)
				return true;
			return startYear == other.startYear && fyFactors.Equals(other.fyFactors);
		}
		public bool DataEquals(FYFactorsHolder other)
		{
			return Equals(other);
		}

		public IEnumerator<KeyValuePair<int, double>> GetEnumerator()
		{
			for(int i = 0; i < fyFactors.Count; i++)
			{
				double factor;
				if((factor = fyFactors[i]) != 0)
					yield return VALNOTEC.Core.KeyValuePair.Create(startYear + i, factor);
			}
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Yields count items with factor as the first or last item and zeros elsewhere, and
		/// reports that count.
		/// </summary>
		private class InsertHelper : IEnumerable<double>, ICountProvider
		{
			private double factor;
			private int count;
			private bool factorAtStart;
			public InsertHelper(double factor, int count, bool factorAtStart)
			{
				this.factor = factor;
				this.count = count;
				this.factorAtStart = factorAtStart;
			}
			public IEnumerator<double> GetEnumerator()
			{
				if(factorAtStart)
					yield return factor;
				for(int i = 1; i < count; i++)
					yield return 0;
				if(!factorAtStart)
					yield return factor;
			}
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			public int Count
			{
				get { return count; }
			}
		}
	}
}
