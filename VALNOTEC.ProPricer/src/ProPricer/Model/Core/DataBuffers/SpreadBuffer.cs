/*
 * Holds a spread's data in two parts. MasterInfo keeps the master settings: method, curve, amount,
 * period in the period unit, timescale and fiscal offset. An amount buffer keeps discrete amounts
 * keyed by timescaled frames. Conversions between the two units shift by the fiscal offset in
 * opposite directions. Several period mutators pass the buffer's changed flag through
 * UpdateVersion, so version rises when they alter stored amounts. Totals come from either the
 * stored periods or the master amount, depending on the method.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

using Data = VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="Spread" />
	/// or <see cref="LoadingSpread" /> business object.
	/// </summary>
	internal partial class SpreadBuffer
	{
		#region types

		internal struct MasterInfo
		{
			#region instance fields

			public Data.SpreadMethod Method;
			public Curve Curve;
			public double Amount;
			public Data.TimePeriod Period;
			public Data.TimeUnit Timescale;
			public int FiscalOffset;

			#endregion

			#region Constructors, Finalizer

			public MasterInfo(Proposal target)
				: this(target.TimescaleInternal, target.PeriodUnitInternal, target.TimescaledPeriodFiscalOffset)
			{
			}

            public MasterInfo(Data.TimeUnit timescale, Data.TimeUnit periodUnit, int fiscalOffset)
            {
                // Zeroes every field first, so Method, Curve and Amount start at their defaults
                // and the struct is fully assigned before the remaining fields are set.
                this = new MasterInfo();
                this.Period = new Data.TimePeriod(periodUnit);
                this.Timescale = timescale;
                this.FiscalOffset = fiscalOffset;
            }

			#endregion

			#region Properties

			public Data.TimePeriod TimescaledPeriod
			{
				get
				{
					// Returns Undefined when either the timescale or the period is undefined.
					// Otherwise the period is shifted by FiscalOffset months before it is
					// converted, which is the reverse of the order used in ToPeriod.
					if (this.Timescale == Data.TimeUnit.Undefined || !this.Period.IsDefined)
						return Data.TimePeriod.Undefined;
					else
						return this.Period.ShiftMonths(this.FiscalOffset).ConvertTo(this.Timescale);
				}
			}

			#endregion

			#region instance methods (internal)

			public bool IsValidSpread()
			{
				// Load methods must have no curve, and every other spread method needs one. For
				// example, a load method with a curve set, or any spread whose period has no
				// duration, is invalid.
				return Data.DataExtensions.IsSpread(this.Method)
					&& Data.DataExtensions.IsLoad(this.Method) == (this.Curve == null)
					&& this.Period.HasDuration;
			}

			#endregion
		}

		/// <summary>
		/// Packs everything into one byte. Bit 0 is PeriodsBuilt, bit 1 is StoreZeroes, and bits 2
		/// to 7 hold the precision, with all six bits set (63) standing for -1.
		/// </summary>
		private struct State
		{
			#region constants

			private const int PeriodsBuiltBitIndex = 0;
			private const int PeriodsBuiltMask = 1 << PeriodsBuiltBitIndex;

			private const int StoreZeroesBitIndex = 1;
			private const int StoreZeroesMask = 1 << StoreZeroesBitIndex;

			private const int PrecisionStartIndex = StoreZeroesBitIndex + 1;
			private const int PrecisionMask = (1 << 6) - 1;

			#endregion

			#region instance fields

			private byte state;

			#endregion

			#region instance properties (public)

			public bool PeriodsBuilt
			{
				get { return (this.state & PeriodsBuiltMask) != 0; }
				set { this.state = (byte) ((this.state & ~PeriodsBuiltMask) + (value ? 1 : 0)); }
			}

			public bool StoreZeroes
			{
				get { return (this.state & StoreZeroesMask) != 0; }
				set { this.state = (byte) ((this.state & ~StoreZeroesMask) + ((value ? 1 : 0) << StoreZeroesBitIndex)); }
			}

			/// <summary>
			/// Precision ranges from -1 to 15, and a zeroed byte reads as 0, not -1. Example: a
			/// value of 4 with both flags set gives (4 &lt;&lt; 2) + 3 = 19, and 19 &gt;&gt; 2
			/// reads back 4. A value of -1 is stored as 63 &lt;&lt; 2 = 252, which still fits in
			/// the byte.
			/// </summary>
			public int Precision
			{
				get
				{
					var value = this.state >> PrecisionStartIndex;
					return value != PrecisionMask ? value : -1;
				}
				set
				{
					if (value < -1 || 15 < value)
						throw new ArgumentOutOfRangeException("precision");

					if (value == -1)
						value = PrecisionMask;

					this.state = (byte) ((value << PrecisionStartIndex) + (this.state & ((1 << PrecisionStartIndex) - 1)));
				}
			}

			#endregion
		}

		/// <summary>
		/// Lets a sequence of edits raise the owner's version only once, however many times
		/// Increment is called. Because it is a struct, a copy carries its own flag and can raise
		/// the version again.
		/// </summary>
		internal struct VersionControler
		{
			#region instance fields

			private SpreadBuffer owner;
			private bool incremented;

			#endregion

			#region Constructors, Finalizer

			public VersionControler(SpreadBuffer owner)
			{
				this.owner = owner;
				this.incremented = false;
			}

			#endregion

			#region instance methods (public)

			public void Increment()
			{
				if (this.incremented)
					return;

				++this.owner.version;
				this.incremented = true;
			}

			#endregion
		}

		#endregion

		#region constants

		/// <summary>
		/// A single shared instance with a default master and PeriodsBuilt set. It is built through
		/// the private constructor, so no periods buffer is assigned.
		/// </summary>
		internal static readonly SpreadBuffer Undefined = new SpreadBuffer { PeriodsBuilt = true };

		#endregion

		#region instance fields

		private MasterInfo master;
		internal VALNOTEC.ProPricer.General.AmountBuffer periods;
		internal int version;
		private State state;

		#endregion

		#region instance properties (internal)

        /// <summary>
        /// These properties return references into the master struct, so callers can assign its
        /// fields directly. Such writes leave version unchanged.
        /// </summary>
        internal ref MasterInfo Master => ref this.master;

        internal ref Data.SpreadMethod Method => ref this.master.Method;

        internal ref Curve Curve => ref this.master.Curve;

        internal ref double Amount => ref this.master.Amount;

        internal ref Data.TimePeriod Period => ref this.master.Period;

        internal Data.TimePeriod TimescaledPeriod => this.master.TimescaledPeriod;

        internal ref Data.TimeUnit Timescale => ref this.master.Timescale;

        internal Data.TimeUnit PeriodUnit => this.master.Period.Unit;

        internal ref int FiscalOffset => ref this.master.FiscalOffset;

		internal int Precision
		{
			get { return this.state.Precision; }
			set { this.state.Precision = value; }
		}

		internal bool PeriodsBuilt
		{
			get { return this.state.PeriodsBuilt; }
			set { this.state.PeriodsBuilt = value; }
		}

		internal bool StoreZeroes
		{
			get { return this.state.StoreZeroes; }
			private set { this.state.StoreZeroes = value; }
		}

		#endregion

		#region instance methods (internal)

		internal void SetStoreZeroes()
		{
			this.StoreZeroes = true;
		}

		internal void ClearStoredZeroes()
		{
			if (!this.StoreZeroes)
				return;

			// Walks backwards so that RemoveAt does not shift entries not yet visited. For values
			// 2, 0, 5, 0 the result is 2, 5. Version is not raised here.
			for (int i = this.periods.Count - 1; i >= 0; --i)
			{
				if (this.periods[i].Value == 0.0)
					this.periods.RemoveAt(i);
			}

			this.StoreZeroes = false;
		}

		internal bool IsUndefined
		{
			get { return this.Timescale == Data.TimeUnit.Undefined; }
		}

		#endregion

		#region Constructors, Finalizer

		private SpreadBuffer() { }

		internal SpreadBuffer(Proposal target)
		{
			this.master = new MasterInfo(target);
		}

        internal SpreadBuffer(Data.TimeUnit timescale, Data.TimeUnit periodUnit, int fiscalOffset)
		{
			this.master = new MasterInfo(timescale, periodUnit, fiscalOffset);
		}

		/// <summary>
		/// Starts with an empty amount buffer that already counts as built. The other constructors
		/// leave periods unassigned and PeriodsBuilt false.
		/// </summary>
		internal SpreadBuffer(General.ISpreadContainer owner)
		{
			this.master = new MasterInfo(owner.ParentProposal);
			this.periods = new VALNOTEC.ProPricer.General.AmountBuffer(0);
			this.state.PeriodsBuilt = true;
		}

		#endregion

		#region instance methods (public)

		internal SpreadBuffer CreateNew()
		{
			return new SpreadBuffer(this.Timescale, this.PeriodUnit, this.FiscalOffset);
		}

		internal SpreadBuffer Clone()
		{
            var clone = new SpreadBuffer();
            this.CopyTo(clone);
			return clone;
		}

		/// <summary>
		/// Overwrites every field of target. The master is copied as a struct, so both buffers
		/// share the same Curve reference, while periods go through Clone.
		/// </summary>
		internal void CopyTo(SpreadBuffer target)
		{
			target.master = this.master;
			target.periods = this.periods.Clone();
			target.state = this.state;
			target.version = this.version;
		}

		internal bool IsValidSpread()
		{
			return this.master.IsValidSpread();
		}

		internal void InvalidatePeriods()
		{
			// Unlike ClearPeriods, this does not raise version; it only marks the periods as not
			// built.
			this.periods.Clear();
			this.PeriodsBuilt = false;
		}

		#endregion

		#region instance methods (private)

		bool UpdateVersion(bool update)
		{
			if (update)
				++this.version;

			return update;
		}

		bool IsTimescaled(Data.TimeFrame value)
		{
			return value.Unit == this.Timescale;
		}

		bool IsTimescaled(Data.TimePeriod value)
		{
			return value.Unit == this.Timescale;
		}

		/// <summary>
		/// The inverse of TimescaledPeriod: it converts to the period unit first, then shifts back
		/// by FiscalOffset months.
		/// </summary>
		Data.TimePeriod ToPeriod(Data.TimePeriod timescaledPeriod)
		{
			return
				timescaledPeriod
				.ConvertTo(this.PeriodUnit)
				.ShiftMonths(-this.FiscalOffset);
		}

		internal bool ClearPeriods()
		{
			return UpdateVersion(this.periods.Clear());
		}

		internal bool ClearOutsidePeriods(Data.TimePeriod timescaledPeriod)
		{
			return UpdateVersion(this.periods.ClearOutside(timescaledPeriod));
		}

		internal bool HasOutsidePeriods(Data.TimePeriod timescaledPeriod)
		{
			return this.periods.AnyOutside(timescaledPeriod);
		}

		internal double? GetAmount(Data.TimeFrame timescaledPeriod)
		{
			return this.periods[timescaledPeriod];
		}

		internal bool SetAmount(Data.TimeFrame timescaledPeriod, double value)
		{
			return UpdateVersion(SetAmountCore(timescaledPeriod, value));
		}

		/// <summary>
		/// A zero amount removes the entry unless StoreZeroes is set, so by default the buffer
		/// holds no zero values. Raising the version is left to the caller, as SetAmount does.
		/// </summary>
		internal bool SetAmountCore(Data.TimeFrame timescaledPeriod, double value)
		{
			if (value == 0.0 && !this.StoreZeroes)
				return this.periods.Remove(timescaledPeriod);
			else
				return this.periods.SetAmount(timescaledPeriod, value);
		}

		internal bool ShiftDiscretePeriods(int offset)
		{
			return this.periods.ApplyOffset(offset);
		}

		/// <summary>
		/// Widens the master period by the first and last stored frames. Nothing happens when the
		/// stored periods span no defined period.
		/// </summary>
		internal void AdjustMasterPeriod(Data.TimePeriod constrainingPeriod)
		{
			Data.TimePeriod period = this.periods.Period;
			if (!period.IsDefined)
				return;

			AddToMasterPeriod(period.Start.Value, constrainingPeriod);
			AddToMasterPeriod(period.End.Value, constrainingPeriod);
		}

		/// <summary>
		/// Widens the master period to cover one period of the timescale: the timescaled frame is
		/// turned back into the period unit (undoing the fiscal offset) and bounded by the
		/// constraining period. A master period without bounds takes the frame's period.
		/// </summary>
		internal void AddToMasterPeriod(Data.TimeFrame timescaledPeriod, Data.TimePeriod constrainingPeriod)
		{
			// Converts to months before undoing the fiscal offset, then converts into the period
			// unit.
			Data.TimePeriod period = new Data.TimePeriod(timescaledPeriod, 1).ConvertTo(Data.TimeUnit.Month).ShiftMonths(-this.FiscalOffset).ConvertTo(this.PeriodUnit);
			if (constrainingPeriod.IsDefined)
				period = period.Intersect(constrainingPeriod.ConvertTo(this.PeriodUnit));
			if (!period.IsDefined)
				return;
			this.Period = this.Period.HasStart && this.Period.HasEnd ? this.Period.Combine(period) : period;
		}

		#endregion

		#region instance methods (internal)

		/// <summary>
		/// Drops method, curve and amount; the period, timescale and fiscal offset stay. The
		/// caller releases the curve reference first.
		/// </summary>
		internal void ClearMasterInfo()
		{
			this.master.Method = default(Data.SpreadMethod);
			this.master.Curve = null;
			this.master.Amount = 0;
		}

		internal bool MasterDataEquals(SpreadBuffer other)
		{
			return MasterDataEquals(other, false, false);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so discrete methods match on method and period alone.
		/// Otherwise, precision and the curve reference must match, and both sides must agree on
		/// whether the amount is calculable. Amounts are compared only when neither side's amount
		/// is calculable.
		/// </summary>
		internal bool MasterDataEquals(SpreadBuffer other, bool amountIsCalculable, bool otherAmountIsCalculable)
		{
			return
				this.Method == other.Method
				&& this.Period == other.Period
				&& (
					this.Method.IsDiscrete()
					|| this.Precision == other.Precision
					&& this.Curve == other.Curve
					&& (
						amountIsCalculable == otherAmountIsCalculable
						&& (amountIsCalculable || this.Amount == other.Amount)));
		}

		internal bool DistributionDataEquals(SpreadBuffer other)
		{
            bool isDiscrete;
			// Both sides must agree on being discrete. Non-discrete spreads count as equal here,
			// and discrete ones compare their stored periods.
			if ((isDiscrete = Method.IsDiscrete()) != other.Method.IsDiscrete())
				return false;

			return !isDiscrete || this.periods.Equals(other.periods);
		}

		/// <summary>
		/// Discrete methods sum the stored periods. Loads multiply the amount by the timescaled
		/// duration, so an amount of 100 over a duration of 12 gives 1200. Loading curves go
		/// through GetLoadingCurveAmount, and any other method returns the amount as it is.
		/// </summary>
		internal double GetTotalAmount()
		{
			Data.SpreadMethod method = this.Method;
			if (method.IsDiscrete())
				return this.periods.GetTotalAmount();
			else
			{
				double value = this.Amount;
				if (method.IsLoad())
					return this.TimescaledPeriod.Duration * value;
				else if (method.IsLoadingCurve())
					return GetLoadingCurveAmount(value);
				else
					return value;
			}
		}

		/// <summary>
		/// Multiplies each of twelve curve weights by the amount and by how many times that
		/// weight's slot recurs in the period counted in months. For 14 months, weights 0 and 1
		/// count twice and the rest once. For 5 months, only weights 0 to 4 count, and for 0 months
		/// the total is 0. Needs a non-null Curve with at least twelve weights.
		/// </summary>
		internal double GetLoadingCurveAmount(double amount)
		{
			Data.TimePeriod period = this.Period.ConvertTo(Data.TimeUnit.Month);
			int duration = period.Duration;
			int loads = duration / 12; // Number of loads included in each month.
			int excessMonths = duration - (loads * 12); // Months with an extra load.

			loads += 1; // Add a load to all
			double total = 0.0;
			for (int i = 0; i < 12; ++i)
			{
				// The first excessMonths slots get the extra load. At that index the count drops
				// by one, and when it reaches zero the loop stops, so the remaining weights add
				// nothing.
				if (i == excessMonths && --loads == 0)
					break;

				total += this.Curve.Weights[i] * amount * loads;
			}

			return total;
		}

		#endregion
	}
}
