/*
 * Resource amounts of a spread, per timescale period, as a total or as a full distribution.
 * Amounts can be scaled by a proposal factor for estimate types other than MostLikely. Public
 * methods open an accessible scope and call the Internal variants. Those choose between the
 * subclass's level-based Core overrides and the base spread data, then apply the factor. Actual
 * periods keep their unscaled values. The amount type also decides precision, undefined state and
 * partial-period expansion.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract class ResourceSpreadInfo : SpreadInfo
	{
		#region Fields

		protected ResourceAmountType amountType;

		#endregion


		#region Constructors

		internal ResourceSpreadInfo(ISpreadContainer owner, ResourceAmountType amountType)
			: base(owner)
		{
			this.amountType = amountType;
		}

		#endregion


		#region Protected Methods

		protected abstract RateType GetRateType();

		#endregion


		#region Specific Properties

		public ResourceAmountType AmountType
		{
			get { return amountType; }
		}

		public virtual int AmountLevel
		{
			// -2 means no level: the Core overrides are used only when a subclass returns a higher
			// value and the caller passes ignoreLevel true.
			get { return -2; }
		}

		#endregion


		#region Specific Methods

		public double? GetAmount
		(
			TimeFrame timescaledPeriod,
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = false
		)
		{
			using (var scope = OpenAccessibleScope())
			{
				EnsureIsTimescaled(timescaledPeriod);
				return GetAmountInternal(timescaledPeriod, type, ignoreLevel);
			}
		}

		public double GetTotalAmount
		(
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = false
		)
		{
			using (var scope = OpenAccessibleScope())
				return GetTotalAmountInternal(type, ignoreLevel);
		}

		public IEnumerable<KeyValuePair<TimeFrame, double>> GetDistribution
		(
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = false
		)
		{
			using (var scope = OpenAccessibleScope())
				return GetDistributionInternal(type, ignoreLevel).ToList();
		}

		/// <summary>
		/// The Internal variants default ignoreLevel to true, while the public methods default it
		/// to false.
		/// </summary>
		internal double? GetAmountInternal
		(
			TimeFrame timescaledPeriod,
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = true
		)
		{
			double? baseValue =
				ignoreLevel && AmountLevel > -2 ? GetAmountCore(timescaledPeriod) : base.GetAmount(timescaledPeriod);

			if (type != EstimateType.MostLikely && baseValue != null)
			{
				// Zero needs no scaling and actual periods keep their value, e.g. 8 with factor
				// 1.25 becomes 10 only for a non-actual period.
				if (baseValue != 0 && !IsActualInternal(timescaledPeriod))
					baseValue *= GetFactor(type);
			}

			return baseValue;
		}

		internal double GetTotalAmountInternal
		(
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = true
		)
		{
			double baseValue =
				ignoreLevel && AmountLevel > -2 ? GetTotalAmountCore() : GetBufferTotalAmount();

			// The total scales the whole amount, without the per-period actual check used by the
			// other two methods.
			if (type != EstimateType.MostLikely && baseValue != 0)
				baseValue *= GetFactor(type);
			
			return baseValue;
		}

		internal IEnumerable<KeyValuePair<TimeFrame, double>> GetDistributionInternal
		(
			EstimateType type = EstimateType.MostLikely,
			bool ignoreLevel = true
		)
		{
			var amounts =
				ignoreLevel && AmountLevel > -2 ? GetAmountPeriodsCore() : GetIterator();

			// Evaluated once before the projection, so a factor of 1 returns the source sequence
			// unchanged.
			double factor = GetFactor(type);

			if (factor != 1)
			{
				// Lazy projection: the factor and actual checks run when the caller enumerates,
				// so GetDistribution materializes it inside the accessible scope.
				amounts =
				(
					from item in amounts
					select
						IsActualInternal(item.Key)
							? item
							: KeyValuePair.Create(item.Key, item.Value * factor)
				);
			}

			return amounts;
		}

		private double GetFactor(EstimateType type)
		{
			// MostLikely always uses 1 without consulting the proposal; other types ask the
			// proposal for a factor for the owner, cast to IResourceAssignment.
			return type == EstimateType.MostLikely ?
				1 : this.GetProposal().GetFactor((IResourceAssignment)Owner, type);
		}

		protected virtual double? GetAmountCore(TimeFrame timescaledPeriod)
		{
			throw new NotSupportedException();
		}

		protected virtual double GetTotalAmountCore()
		{
			throw new NotSupportedException();
		}

		protected virtual IEnumerable<KeyValuePair<TimeFrame, double>> GetAmountPeriodsCore()
		{
			throw new NotSupportedException();
		}

		#endregion


		#region Overridden Methods

		protected override int GetDefaultPrecision()
		{
			var proposal = Owner.ParentProposal;
			return amountType == ResourceAmountType.EquivalentHeads ?
				proposal.EquivalentHeadsDecimals : proposal.ResourceDecimals;
		}

		internal override bool IsUndefinedCore()
		{
			// Equivalent heads are undefined unless the rate type is hours; other amount types are
			// never undefined here.
			return amountType == ResourceAmountType.EquivalentHeads && GetRateType() != RateType.Hours;
		}

		protected override bool ExpandPartialTimescalePeriod()
		{
			return amountType == ResourceAmountType.EquivalentHeads;
		}

		#endregion
	}
}
