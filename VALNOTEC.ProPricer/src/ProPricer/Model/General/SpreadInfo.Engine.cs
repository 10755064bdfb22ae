using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract partial class SpreadInfo
	{
		/// <summary>
		/// Initializes a new spread with the given method and curve (a load takes no curve); it
		/// has no amount and no period bounds yet.
		/// </summary>
		internal void InitializeNew(SpreadMethod method, Curve curve)
		{
			var buffer = Reset(Original);
			buffer.Method = method;
			SetCurveReference(ref buffer.Curve, method.IsLoad() ? null : curve);
			buffer.Precision = GetDefaultPrecision();
		}

		/// <summary>
		/// Discrete editing works on the original buffer itself: a pending master edit is applied
		/// first, and a spread that is not discrete yet is turned into its built periods.
		/// </summary>
		internal void BeginDiscreteEdit()
		{
			if (IsEditing()) {
				ApplySpreadCore(false);
			}
			else {
				OnBeforeEdit();
			}
			if (!Original.Method.IsDiscrete()) {
				SetDiscreteBuffer();
			}
		}

		/// <summary>
		/// Applies the pending master edit to the original buffer. Adding (forced or asked for
		/// through AddAmount) adds the edited spread to the current one; otherwise the edited
		/// master replaces the current one, actual periods keep their amounts and the result is
		/// discrete when there are any. Values outside the new period are cleared when the edit
		/// asks for it. Without a pending edit nothing happens.
		/// </summary>
		internal void ApplySpreadCore(bool forceAddAmount)
		{
			if (!IsEditing()) {
				return;
			}
			var source = EditContext.Buffer;
			var target = Original;

			if (forceAddAmount || EditContext.AddAmount) {
				EnsurePeriodsBuilt(target);
				EnsurePeriodsBuilt(source);
				UpdateBuffer(target, source, new FactorsCache(1), out var _, out var generalPeriods, useTargetMethod: true, considerActuals: true,
					discreteAmount: false, precisionRoundMode: PPMath.RoundMode.Compensating);
				if (generalPeriods) {
					SetDiscretePeriodsCore(target);
				}
			}
			else if (source.Method.IsDiscrete()) {
				Copy(source, target);
			}
			else {
				if (ShouldClearValuesOutsidePeriod() && HasOutsidePeriods()) {
					ClearAmountEnforcingPeriodsOutside(source.TimescaledPeriod, OnBeforeRemoveActuals);
				}
				EnsurePeriodsBuilt(target);
				var actuals = GetAmountEnforcingPeriods().Select(p => ToPeriod(p, target.GetAmount(p) ?? 0)).ToList();
				target.InvalidatePeriods();
				foreach (var p in actuals) {
					target.SetAmountCore(p.Key, p.Value);
				}
				Copy(ref source.Master, target);
				target.Precision = source.Precision;
				UpdateBufferPeriods(target, out var _, out var discreteResult);
				if (discreteResult) {
					SetDiscretePeriodsCore(target);
				}
			}
			target.version++;

			ClearEditContext();
			InvalidateMasterProperties();
			OnEditCommited();
			OnTotalAmountChanged();
		}

		/// <summary>
		/// Gives the spread a new total: a discrete spread is scaled to it, any other spread takes
		/// the master amount that yields it.
		/// </summary>
		internal void ApplyTotalAmount(double amount)
		{
			var buffer = Buffer;
			if (buffer.Method.IsDiscrete()) {
				AdjustToTotal(buffer, amount, true);
			}
			else {
				SetTotalAmount(buffer, amount);
				UpdateBufferPeriods(buffer, out var _, out var discreteResult);
				if (discreteResult) {
					SetDiscretePeriodsCore(buffer);
				}
			}
			OnTotalAmountChanged();
		}

		/// <summary>
		/// The master amount is stored per load for loads and loading curves: it is the total
		/// divided by what one unit yields.
		/// </summary>
		private static void SetTotalAmount(SpreadBuffer buffer, double total)
		{
			var unit = 1.0;
			if (buffer.Method.IsLoad()) {
				unit = buffer.TimescaledPeriod.Duration;
			}
			else if (buffer.Method.IsLoadingCurve()) {
				unit = buffer.GetLoadingCurveAmount(1);
			}
			buffer.Amount = (unit == 0) ? 0 : total / unit;
		}

		/// <summary>
		/// Scales the buffer to the total. A discrete buffer is scaled period by period with
		/// compensating rounding; actual periods keep their amounts, and with forceExact what they
		/// would have taken goes to the other periods. A buffer with no amount stays empty.
		/// </summary>
		private void AdjustToTotal(SpreadBuffer buffer, double total, bool forceExact)
		{
			if (!buffer.Method.IsDiscrete()) {
				SetTotalAmount(buffer, total);
				InvalidatePeriods(buffer, buffer);
				return;
			}
			EnsurePeriodsBuilt(buffer);
			var current = buffer.GetTotalAmount();
			if (current == total || current == 0) {
				return;
			}
			var factor = total / current;
			if (UpdateBufferPeriods(buffer, buffer.periods.Clone(), (source, dest) => source * factor, forceExact, true, buffer.Precision)) {
				buffer.version++;
			}
		}

		/// <summary>
		/// Adds the source amounts, each times its factor, into the target. Two master spreads
		/// that can be added as masters (a single factor, the same method, curve and period, or a
		/// target that takes the source's method) add their amounts; otherwise the amounts are
		/// added period by period and generalPeriods tells the caller that the target now holds
		/// general periods.
		/// </summary>
		private void UpdateBuffer(SpreadBuffer target, SpreadBuffer source, FactorsCache factors, out bool success, out bool generalPeriods,
			bool useTargetMethod, bool considerActuals, bool discreteAmount, PPMath.RoundMode precisionRoundMode)
		{
			success = true;
			generalPeriods = false;
			if (!discreteAmount && factors.IsSingleFactor && !source.Method.IsDiscrete() && !(considerActuals && AnyAmountEnforcingPeriods())) {
				if (!useTargetMethod) {
					Copy(ref source.Master, target);
					target.Amount = source.Amount * factors.SingleFactor;
					target.InvalidatePeriods();
					return;
				}
				if (!DiscreteAddition(target, source)) {
					target.Amount += source.Amount * factors.SingleFactor;
					InvalidatePeriods(target, target);
					return;
				}
			}

			EnsurePeriodsBuilt(source);
			EnsurePeriodsBuilt(target);
			var periods = source.periods.Select(p => ToPeriod(p.Key, p.Value * factors.GetFactor(p.Key))).ToList();
			success = UpdateBufferPeriods(target, periods, AddTransformation, false, considerActuals, target.Precision, precisionRoundMode);
			target.version++;
			generalPeriods = true;
		}

		/// <summary>
		/// A new empty buffer with the time settings of the source, at this spread's default
		/// precision.
		/// </summary>
		internal SpreadBuffer NewResetBuffer(SpreadBuffer source)
		{
			var buffer = Reset(source.CreateNew());
			buffer.Precision = GetDefaultPrecision();
			return buffer;
		}

		internal void CopyMasterPeriod(SpreadBuffer source, SpreadBuffer target)
		{
			target.Period = source.Period;
		}

		internal void Copy(ref SpreadBuffer.MasterInfo source, SpreadBuffer target)
		{
			SetCurveReference(ref target.Curve, source.Curve);
			target.Master = source;
		}

		/// <summary>
		/// Converts a timescaled period of the buffer back to a period; during a flex shift the
		/// constraining period is the one from before the shift.
		/// </summary>
		internal TimePeriod ToPeriod(SpreadBuffer buffer, TimePeriod timescaledPeriod, FlexShiftOperation operation = null)
		{
			var constrainingPeriod = (operation == null || ConstrainingPeriodSource == null) ? ConstrainingPeriod : operation.GetOriginalPeriod(ConstrainingPeriodSource);
			return timescaledPeriod.ConvertTo(TimeUnit.Month).ShiftMonths(-buffer.FiscalOffset).ConvertTo(buffer.PeriodUnit).Intersect(constrainingPeriod);
		}

		/// <summary>
		/// The parts of a spread period that are spread on their own, each with the share of the
		/// amount it takes: one part with share 1, or, for the average methods with fiscal year
		/// factors, one part per fiscal year with that year's factor. A period without both bounds
		/// has no parts.
		/// </summary>
		internal IEnumerable<(TimePeriod BasePeriod, double Factor)> GetBaseSpreadPeriods(TimePeriod period)
		{
			if (!period.HasDuration) {
				yield break;
			}
			var buffer = Buffer;
			if (!UsesFYFactors(buffer.Method) || !SupportsFiscalYears() || !GetFiscalYearFactors().ContainsFactors) {
				yield return (period, 1);
				yield break;
			}
			var factors = GetFiscalYearFactors();
			var proposal = owner.ParentProposal;
			var offset = proposal.FiscalYearStartMonthOffsetInternal;
			var years = proposal.ToFiscalYearPeriodInternal(period);
			for (var year = years.Start.Value; year <= years.End.Value; year++) {
				var months = new TimePeriod(year, 1).ConvertTo(TimeUnit.Month).Shift(-offset);
				var part = months.ConvertTo(period.Unit).Intersect(period);
				if (part.IsDefined) {
					yield return (part, factors[year.Year]);
				}
			}
		}

		/// <summary>
		/// Before a flex shift changes the period: the actual periods the new period loses (all of
		/// them when the distribution moves rather than being cut) are removed, once the operation
		/// allows it, and the fiscal year factors are checked against the new period.
		/// </summary>
		private void EnsureCanProcess(FlexShiftOperation operation, TimePeriod oldPeriod, TimePeriod newPeriod, bool cut)
		{
			Action beforeRemove = () => {
				operation.EnsureCanRemoveActuals();
				OnBeforeRemoveActuals();
			};
			if (cut && newPeriod.IsDefined) {
				ClearAmountEnforcingPeriodsOutside(ToTimescaled(newPeriod), beforeRemove);
			}
			else if (AnyAmountEnforcingPeriods()) {
				beforeRemove();
				ClearAmountEnforcingPeriods();
			}
			if (SupportsFiscalYears()) {
				EnsureCanProcessFYFactors(operation, newPeriod);
			}
		}

		/// <summary>
		/// Drops the values outside the new period: a discrete spread loses its amounts there, a
		/// master spread keeps as amount what its built periods hold inside the new period.
		/// </summary>
		private void ClearOutsidePeriods(TimePeriod newPeriod, TimePeriod oldPeriod)
		{
			var buffer = Buffer;
			var timescaledPeriod = ToTimescaled(newPeriod);
			EnsurePeriodsBuilt(buffer);
			if (buffer.Method.IsDiscrete()) {
				buffer.ClearOutsidePeriods(timescaledPeriod);
			}
			else {
				SetTotalAmount(buffer, PPMath.Round(buffer.periods.GetTotalAmount(timescaledPeriod, 0), buffer.Precision));
				buffer.InvalidatePeriods();
			}
		}

		/// <summary>
		/// Sets the master period; periods built from the master are built again.
		/// </summary>
		private void SetSpreadPeriod(SpreadBuffer buffer, TimePeriod period, bool discrete)
		{
			buffer.Period = period.IsDefined ? period.ConvertTo(buffer.PeriodUnit) : period;
			if (!discrete) {
				InvalidatePeriods(buffer, buffer);
			}
			OnMasterChanged();
		}

		/// <summary>
		/// Moves the distribution to the shifted period (clipped to the constraining period when
		/// constrained). A discrete spread that keeps its distribution has its amounts stretched
		/// onto the new period; a master spread keeps its settings over the new period; with a
		/// curve from the operation the total is spread again over the new period by that curve.
		/// </summary>
		private TimePeriod RelocateDistribution(FlexShiftOperation operation, SpreadBuffer buffer, TimePeriod oldPeriod, bool constrained)
		{
			var newPeriod = operation.ApplyTo(oldPeriod);
			if (constrained) {
				newPeriod = newPeriod.Intersect(ConstrainingPeriod);
			}
			if (newPeriod == oldPeriod) {
				return oldPeriod;
			}
			EnsureCanProcess(operation, oldPeriod, newPeriod, false);
			if (!newPeriod.IsDefined) {
				Clear();
				return TimePeriod.Undefined;
			}

			var curve = operation.Parameters.KeepOriginalDistribution ? null : operation.Parameters.Curve;
			if (curve != null) {
				var total = buffer.GetTotalAmount();
				if (buffer.Method.IsDiscrete() || buffer.Method.IsLoad()) {
					buffer.Method = SpreadMethod.WeightedAvg;
				}
				SetCurveReference(ref buffer.Curve, curve);
				SetTotalAmount(buffer, total);
				buffer.ClearPeriods();
				SetSpreadPeriod(buffer, newPeriod, false);
			}
			else if (buffer.Method.IsDiscrete()) {
				EnsurePeriodsBuilt(buffer);
				var oldTimescaled = ToTimescaled(oldPeriod);
				var values = new double[oldTimescaled.Duration];
				for (int i = 0; i < values.Length; i++) {
					values[i] = buffer.GetAmount(oldTimescaled.Start.Value + i) ?? 0;
				}
				var months = SpreadUtils.FlexDiscreteSpread(values, buffer.Timescale, oldPeriod, newPeriod)
					.ToPeriods(newPeriod.ConvertTo(TimeUnit.Month).ShiftMonths(buffer.FiscalOffset).Start.Value);
				var rounder = new PPMath.TotalRounder(buffer.Precision);
				buffer.ClearPeriods();
				foreach (var p in SpreadUtils.CompressMonthlySpread(months, buffer.Timescale)) {
					buffer.SetAmount(p.Key, rounder.Round(p.Value));
				}
				SetSpreadPeriod(buffer, newPeriod, true);
			}
			else {
				SetSpreadPeriod(buffer, newPeriod, false);
			}
			return newPeriod;
		}

		/// <summary>
		/// Follows a change of the proposal's timescale information: the buffers take the new
		/// timescale and fiscal offset; a calculated spread is calculated again.
		/// </summary>
		internal void OnTimescaleInfoChanged(TimescaleInfo newInfo)
		{
			if (IsCalculable()) {
				InvalidateCalculation();
				return;
			}
			Original?.Update(newInfo.Unit, newInfo.FiscalOffset);
			EditContext?.Buffer.Update(newInfo.Unit, newInfo.FiscalOffset);
		}

		internal FiscalYearFactorsController FiscalYearFactorsControllerInternal {
			get { return new FiscalYearFactorsController(this); }
		}

		/// <summary>
		/// Keeps a spread's fiscal year factors in step with the proposal's fiscal years.
		/// </summary>
		internal struct FiscalYearFactorsController
		{
			private readonly SpreadInfo spread;

			internal FiscalYearFactorsController(SpreadInfo spread) {
				this.spread = spread;
			}

			/// <summary>
			/// Factors go when the proposal no longer supports them; otherwise the periods built
			/// per fiscal year are built again for the moved fiscal years.
			/// </summary>
			internal void OnTimescaleInfoChanged() {
				if (!spread.SupportsFiscalYearsCore()) {
					return;
				}
				if (!spread.SupportsFiscalYears()) {
					spread.ClearFiscalYearFactorsCore();
				}
				spread.InvalidatePeriods();
				spread.InvalidateRules(PropertyIds.FiscalYearFactor);
			}
		}
	}
}
