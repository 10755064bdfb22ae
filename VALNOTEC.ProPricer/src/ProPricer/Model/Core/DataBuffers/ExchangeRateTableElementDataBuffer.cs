/*
 * Holds one currency's exchange rates as a default rate plus rates keyed by time frame. The keyed
 * rates live in ExchangeRateBuffer, a struct that forwards every call to a wrapped map buffer.
 * During clone setup the element buffer swaps its Rates for the result of Clone, so it stops using
 * the map it started with.
 */
using System.Collections.Generic;
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// A thin wrapper whose members all delegate to the one MapBuffer field without adding checks
	/// of their own. Equality is the equality of the wrapped maps.
	/// </summary>
	internal struct ExchangeRateBuffer
	{
		#region instance fields

		private MapBuffer<TimeFrame, double> rates;

		#endregion

		public ExchangeRateBuffer(int capacity)
		{
			this.rates = new MapBuffer<TimeFrame, double>(capacity);
		}

		#region instance methods (public)

		public int Count
		{
			get { return this.rates.Count; }
		}

		public MapBuffer<TimeFrame, double>.Enumerator GetEnumerator()
		{
			return this.rates.GetEnumerator();
		}

		public double this[TimeFrame key]
		{
			get { return this.rates[key]; }
			set { this.rates[key] = value; }
		}

		#endregion

		#region instance methods (internal)

		public KeyValuePair<TimeFrame, double> GetAt(int index)
		{
			return this.rates.GetAt(index);
		}

		public bool Contains(KeyValuePair<TimeFrame, double> item)
		{
			return this.rates.Contains(item);
		}

		public bool TryGetValue(TimeFrame key, out double value)
		{
			return this.rates.TryGetValue(key, out value);
		}

		public void Add(TimeFrame key, double value)
		{
			this.rates.Add(key, value);
		}

		public bool Remove(TimeFrame key)
		{
			return this.rates.Remove(key);
		}

		public void Clear()
		{
			this.rates.Clear();
		}

		public void EnsureCapacity(int minCapacity)
		{
			this.rates.EnsureCapacity(minCapacity);
		}

		public Optional<double> Find(TimeFrame period)
		{
			return this.rates.Find(period);
		}

		#endregion

		#region Equals

		public bool Equals(ExchangeRateBuffer other)
		{
			return this.rates.Equals(other.rates);
		}

		#endregion

		#region Clone

		public ExchangeRateBuffer Clone()
		{
			return new ExchangeRateBuffer {
				rates = this.rates.Clone()
			};
		}

		#endregion
	}

	/// <summary>
	/// Represents the data underlying an <see cref="ExchangeRate" />
	/// business object.
	/// </summary>
	public sealed class ExchangeRateTableElementDataBuffer : BODataBuffer
	{
		#region instance fields

		#region Reference fields

		private Currency currency;

		#endregion

		internal double DefaultRate;
		/// <summary>
		/// Rates is a field, not a property, so mutating calls such as Add act on the stored struct
		/// instead of on a temporary copy. It starts with a capacity of zero.
		/// </summary>
		internal ExchangeRateBuffer Rates = new ExchangeRateBuffer(0);

		#endregion

		#region Properties

		internal Currency Currency
		{
			[DebuggerStepThrough]
			get { return this.currency; }
			[DebuggerStepThrough]
			set { this.SetReferenceField(ref this.currency, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private ExchangeRateTableElementDataBuffer() { }

		#endregion

		#region instance methods (protected)

		/// <summary>
		/// Reassigns Rates from its Clone after the base clone step, so this buffer no longer uses
		/// the map it was created with.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();
			this.Rates = this.Rates.Clone();
		}

		#endregion
	}
}
