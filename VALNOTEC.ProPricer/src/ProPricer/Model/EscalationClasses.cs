/*
 * Holds a rate definition's escalations and computes escalated rates from them. The collection
 * yields only escalations that have a base date as calculation sources. GetRate finds the
 * escalation defining a period and asks it for its rate at the resulting offset. An escalation
 * without an explicit base rate derives one from the escalation covering the period just before
 * its base date, so rates chain from one escalation to the next, and a change to one item raises
 * change notices for the others. Public properties go through shared property descriptors, while
 * the calculation reads the buffers directly through IRateEscalationCore.
 */
namespace VALNOTEC.ProPricer.Model {
	using System;
	using System.Collections.Generic;
	using VALNOTEC.Core;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;
	using VALNOTEC.ProPricer.Model.Operations;

	public sealed partial class RateEscalationCollection : ChildEntity<BusinessObject, RateEscalationCollection, RateEscalation, RateEscalationData, RateEscalationDataBuffer, BOEditContext<RateEscalationDataBuffer>>.BMCollection, ITimescaleProvider {
		internal RateEscalationCollection(StandardRateDefinition definition) : base(definition.Parent) {
			this.Definition = definition;
			CoreInitializeItemStorage(0);
			SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
		}

		public StandardRateDefinition Definition { get; }

		public TimeUnit Timescale => Definition.Timescale;

		public RateEscalation Find(TimeFrame baseDate) {
			using(var scope = this.OpenSynchronizationScope())
				return FindInternal(baseDate);
		}

	}

	public sealed partial class RateEscalationCollection {
		internal TimeUnit InternalTimescale => Definition.InternalTimescale;

		protected override bool CoreIsUndefined() => Definition.CoreIsUndefined();

		internal Rate GetRate(TimeFrame period) => GetRate(period, GetCalcSourceEscalations());

		/// <summary>
		/// The period is converted to the internal timescale before lookup; when no escalation
		/// defines it, Rate.Undefined is returned rather than a zero rate. Null is passed as the
		/// third argument, where CalculateBaseRate passes the escalation it is computing.
		/// </summary>
		internal Rate GetRate(TimeFrame period, IEnumerable<IRateEscalationCore> calcSourceEscalations) {
				return RateEscalationCalcHelper.FindDefiningEscalation(calcSourceEscalations, period.ConvertTo(InternalTimescale), null, out var scaleSource, out var offset) ?
					new Rate(scaleSource, scaleSource.CalculateRate(offset, calcSourceEscalations)) :
					Rate.Undefined;
		}

		protected override void OnEdited(BOCollectionEditEventArgs e) {
			Definition.EscalationsEdited(e);
			base.OnEdited(e);
		}


		/// <summary>
		/// An escalation lacking its own base rate derives it from another escalation's rate, so a
		/// change to one item can alter the others' computed values; every other item therefore
		/// gets an ItemChanged notice. This is skipped when there are no subscribers, the change
		/// names no item, or there is only one item.
		/// </summary>
		protected override void OnChanged(CoreCollectionChangedEventArgs e) {
			base.OnChanged(e);

			if(onChanged == null || e.Item == null || items.Count < 2)
				return;

			foreach(var item in items)
				if(item != e.Item)
					RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(item), false);
		}
	}

	public sealed partial class RateEscalationCollection {
		/// <summary>
		/// Lazy iterator over the current items, skipping those without a base date; each
		/// enumeration re-reads items, so the results follow later edits.
		/// </summary>
		internal IEnumerable<IRateEscalationCore> GetCalcSourceEscalations() {
			foreach(var escalation in items) {
				if(escalation.DataBuffer.Period.BaseDate != null)
					yield return escalation;
			}
		}
	}

	internal static partial class RateEscalationCalcHelper {
		/// <summary>
		/// An explicit base rate wins, including 0; only null triggers derivation through
		/// CalculateBaseRate.
		/// </summary>
		public static double GetActualBaseRate(this IRateEscalationCore escalation, IEnumerable<IRateEscalationCore> calcSourceEscalations)
				=> escalation.BaseRate ?? escalation.CalculateBaseRate(calcSourceEscalations);
		

		/// <summary>
		/// Returns 0 when there is no base date or when no escalation defines the period just
		/// before it. Otherwise the reference escalation's rate is evaluated at offset + 1, one
		/// period past the looked-up one, which is this escalation's base date. This recurses
		/// through CalculateRate and GetActualBaseRate whenever the reference has no base rate of
		/// its own.
		/// </summary>
		public static double CalculateBaseRate(this IRateEscalationCore escalation, IEnumerable<IRateEscalationCore> calcSourceEscalations)
		{
			if(escalation.BaseDate != null) {
				if(!FindDefiningEscalation(calcSourceEscalations, escalation.BaseDate.Value - 1, escalation, out var referenceEscalation, out var offset))
					return 0;

				return CalculateRate(referenceEscalation, offset + 1, calcSourceEscalations);
			}

			return 0;
		}

		/// <summary>
		/// Starts from the actual base rate and returns it unchanged when it, the step or the
		/// factor is zero. subUnitCount is TimeUnit.Year.SubUnitCount for the base date's unit, and
		/// stepFactor is the share of the annual factor added per step. BaseDate.Value is read, so
		/// a base date must be set, as it is for every item from GetCalcSourceEscalations.
		/// </summary>
		public static double CalculateRate(this IRateEscalationCore escalation, int offset, IEnumerable<IRateEscalationCore> calcSourceEscalations) {
			var result = escalation.GetActualBaseRate(calcSourceEscalations);

			if(result == 0.0)
				return result;

			var step = escalation.Step;

			if(step == 0)
				return result;

			var factor = escalation.Factor;

			if(factor == 0.0)
				return result;

			var unit = escalation.BaseDate.Value.Unit;
			var subUnitCount = TimeUnit.Year.SubUnitCount(unit);
			var stepFactor = factor / subUnitCount * step;

			// Steps divide the year evenly: whole years compound as (1 + factor)^years, then the
			// remaining sub-units add linear steps. With base 100, factor 0.12, subUnitCount 12,
			// step 3 (stepFactor 0.03) and offset 18: one year gives 112, the remainder 6 gives 2
			// steps, and 112 × 1.06 = 118.72.
			if(subUnitCount % step == 0) {
				if(offset >= subUnitCount) {
					var units = Math.DivRem(offset, subUnitCount, out offset);
					result *= Math.Pow(1.0 + factor, units);
				}

				if(offset >= step) {
					var steps = offset / step;
					result *= 1.0 + steps * stepFactor;
				}
			}
			else {
				// Steps do not divide the year: i is the sub-unit index where the next step lands,
				// so the first step needs offset ≥ step. Each step adds a fixed extension; when a
				// step falls in a later year, the extension is recomputed from the accumulated
				// result, and i and offset shift back by whole years. With base 100, factor 0.12,
				// subUnitCount 12, step 5 and offset 20: steps at 4 and 9 add 5 each (110), the
				// step at 14 recomputes the extension to 5.5 (115.5), and the step at 19 gives
				// 121.
				var extension = result * stepFactor;
				var i = step - 1;

				while(i < offset) {
					if(i >= subUnitCount) {
						extension = result * stepFactor;
						var shift = i - i % subUnitCount;
						offset -= shift;
						i -= shift;
					}

					result += extension;
					i += step;
				}
			}

			return result;
		}
	}

	[BODescriptorType(typeof(RateEscalation.Descriptor))]
	public sealed partial class RateEscalation : ChildEntity<BusinessObject, RateEscalationCollection, RateEscalation, RateEscalationData, RateEscalationDataBuffer, BOEditContext<RateEscalationDataBuffer>>.BMObject, IRateEscalation, ITimescaleProvider {
		private RateEscalation() {
		}

		protected override void OnInitializeNew() {
			base.OnInitializeNew();
			this.dataBuffer.InitializeNew();
		}

		protected override void UpdateContent(RateEscalationData source) {
			this.dataBuffer.UpdateContent(ref source, this.InternalTimescale);
		}

		protected override void PushContent(ref RateEscalationData target) {
			this.dataBuffer.PushContent(ref target);
		}

		protected override bool DataEquals(RateEscalationDataBuffer x, RateEscalationDataBuffer y) => RateEscalationDataBuffer.DataEquals(x, y);

		protected override BOValidationRule[] GetValidationRules() => rules;

		/// <summary>
		/// Shared by every instance: base date and extend are required, the base date is a unique
		/// key, and BOBaseDateExtendRule checks the two together.
		/// </summary>
		private static readonly BOValidationRule[] rules = {
			new BORequiredPropertyRule(BaseDateProperty.GetDescriptor()),
			new BORequiredPropertyRule(ExtendProperty.GetDescriptor()),
			new BOUniqueKeyRule<TimeFrame>(BaseDateProperty.GetDescriptor()),
			new BOBaseDateExtendRule(BaseDateProperty.GetDescriptor(), ExtendProperty.GetDescriptor())
		};
	}

	public sealed partial class RateEscalation {
		public StandardRateDefinition Definition => parentCollection.Definition;

		public TimeUnit Timescale => Definition.Timescale;

		public TimeFrame BaseDate {
			get => BaseDateProperty.GetDescriptor().GetValue(this);
			set => BaseDateProperty.GetDescriptor().SetValue(this, value);
		}

		public double? BaseRate {
			get => BaseRateProperty.GetDescriptor().GetNullableValue(this);
			set => BaseRateProperty.GetDescriptor().SetNullableValue(this, value);
		}

		public double ActualBaseRate { get{
				using(var scope = OpenAccessibleScope())
					return this.GetActualBaseRate(parentCollection.GetCalcSourceEscalations());
				}
		}

		public double Factor {
			get => FactorProperty.GetDescriptor().GetValue(this);
			set => FactorProperty.GetDescriptor().SetValue(this, value);
		}

		public int Step {
			get => StepProperty.GetDescriptor().GetValue(this);
			set => StepProperty.GetDescriptor().SetValue(this, value);
		}

		public int Extend {
			get => ExtendProperty.GetDescriptor().GetValue(this);
			set => ExtendProperty.GetDescriptor().SetValue(this, value);
		}

		public TimePeriod Period => new TimePeriod(BaseDate, Extend);
	}

	public sealed partial class RateEscalation : IRateSource {
		IRateProvider IRateSource.Provider => Definition.Provider;

		internal TimeUnit InternalTimescale => Definition.InternalTimescale;
	}

	public sealed partial class RateEscalation : IRateEscalationCore {
		/// <summary>
		/// These read the buffer directly, bypassing the property descriptors, and are what
		/// RateEscalationCalcHelper works from.
		/// </summary>
		TimeFrame? IRateEscalationCore.BaseDate => dataBuffer.Period.BaseDate;

		int IRateEscalationCore.Extend => dataBuffer.Period.Extend;

		double? IRateEscalationCore.BaseRate => dataBuffer.BaseRate;

		int IRateEscalationCore.Step => dataBuffer.Step;

		double IRateEscalationCore.Factor => dataBuffer.Factor;
	}

	public sealed partial class RateEscalation : ILibraryCurrencyChangeTarget {
		bool ILibraryCurrencyChangeTarget.NeedsChange() {
			return this.NeedsUpdateCurrencyValues();
		}

		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation) {
			this.UpdateCurrencyValues(operation.GetExchangeRate());
		}

		/// <summary>
		/// Only a set, non-zero base rate is converted; a null rate is derived from other
		/// escalations, and the factor is a ratio, so neither is touched.
		/// </summary>
		internal bool NeedsUpdateCurrencyValues() => this.dataBuffer.BaseRate is double d && d != 0.0;

		/// <summary>
		/// Reads BaseRate.Value, so this runs only when NeedsUpdateCurrencyValues holds. The
		/// product is rounded to the definition's rate input precision, or to 14 when that is
		/// unset; 10 × 1.1 gives 11.000000000000002, which rounds to 11.
		/// </summary>
		internal void UpdateCurrencyValues(double exchangeRate) {
			var precision = this.Definition.InternalRateInputPrecision ?? 14;
			this.dataBuffer.BaseRate = PPMath.Round(this.dataBuffer.BaseRate.Value * exchangeRate, precision);
		}
	}

	partial class RateEscalation {
		/// <summary>
		/// Maps each escalation property id to its shared descriptor singleton; any other id falls
		/// back to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor {
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				if(propertyId == PropertyIds.BaseDate)
					return BaseDateProperty.GetDescriptor();

				if(propertyId == PropertyIds.BaseRate)
					return BaseRateProperty.GetDescriptor();

				if(propertyId == PropertyIds.Factor)
					return FactorProperty.GetDescriptor();

				if(propertyId == PropertyIds.Step)
					return StepProperty.GetDescriptor();

				if(propertyId == PropertyIds.Extend)
					return ExtendProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public sealed class BaseDateProperty : BOSystemDatePropertyDescriptor<RateEscalation> {
			private BaseDateProperty() : base(PropertyIds.BaseDate) {
			}

			public static BaseDateProperty GetDescriptor() => sharedDescriptor;

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			protected override TimeUnit CoreGetUnit(RateEscalation component) => component.Timescale;

			protected override BOPropertyValue<TimeFrame> CoreGetValue(RateEscalation component) => component.dataBuffer.Period.BaseDate.ToPropertyValue();

			protected override void CoreSetValue(RateEscalation component, BOPropertyValue<TimeFrame> value) => component.dataBuffer.Period.BaseDate = value.Value;

			private static readonly BaseDateProperty sharedDescriptor = new BaseDateProperty();
		}
	}

	partial class RateEscalation {
		public sealed class BaseRateProperty : StandardRateDefinition.Properties.RateProperty<RateEscalation> {
			private BaseRateProperty() : base(PropertyIds.BaseRate) {
			}

			public static BaseRateProperty GetDescriptor() => sharedDescriptor;

			protected override StandardRateDefinition GetDefiniton(RateEscalation component) => component.Definition;

			/// <summary>
			/// Zero stays a real value distinct from empty: null means the base rate is derived,
			/// while 0 is an explicit rate that makes CalculateRate return 0.
			/// </summary>
			protected override bool CanTreatZeroAsEmpty() => false;

			protected override ValueRange<double> CoreGetRange(RateEscalation component) => Range(null, null);

			protected override BOPropertyValue<double> CoreGetValue(RateEscalation component) => component.dataBuffer.BaseRate.ToPropertyValue();

			protected override void CoreSetValue(RateEscalation component, BOPropertyValue<double> value) => component.dataBuffer.BaseRate = value.ToNullable();

			private static readonly BaseRateProperty sharedDescriptor = new BaseRateProperty();
		}
	}

	partial class RateEscalation {
		public sealed class FactorProperty : BODecimalPropertyDescriptor<RateEscalation> {
			private FactorProperty() : base(PropertyIds.Factor) {
			}

			public static FactorProperty GetDescriptor() => sharedDescriptor;

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			protected override int? CoreGetPrecision(RateEscalation component) => component.Definition.GetFactorPrecision();

			protected override BOPropertyValue<double> CoreGetValue(RateEscalation component) => component.dataBuffer.Factor;

			protected override void CoreSetValue(RateEscalation component, BOPropertyValue<double> value) => component.dataBuffer.Factor = value.Value;

			private static readonly FactorProperty sharedDescriptor = new FactorProperty();
		}
	}

	partial class RateEscalation {
		public sealed class StepProperty : BOIntegerPropertyDescriptor<RateEscalation, int> {
			private StepProperty() : base(PropertyIds.Step) {
			}

			public static StepProperty GetDescriptor() => sharedDescriptor;

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			/// <summary>
			/// The upper limit keeps values within short for the cast in CoreSetValue; 0 is allowed
			/// and leaves rates unescalated.
			/// </summary>
			protected override ValueRange<int> CoreGetRange(IComponentContext context) => Range(0, 32767);

			protected override BOPropertyValue<int> CoreGetValue(RateEscalation component) => component.dataBuffer.Step;

			protected override void CoreSetValue(RateEscalation component, BOPropertyValue<int> value) => component.dataBuffer.Step = (short)value.Value;
		
			private static readonly StepProperty sharedDescriptor = new StepProperty();
		}
	}

	partial class RateEscalation {
		public sealed class ExtendProperty : BOIntegerPropertyDescriptor<RateEscalation, int> {
			private ExtendProperty() : base(PropertyIds.Extend) {
			}

			public static ExtendProperty GetDescriptor() => sharedDescriptor;

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			protected override ValueRange<int> CoreGetRange(IComponentContext context) => Range(0, 32767, RangeBounds.Exclusive);

			/// <summary>
			/// A stored 0 is reported as EmptyValue rather than as a number, so a zero extend reads
			/// as unset.
			/// </summary>
			protected override BOPropertyValue<int> CoreGetValue(RateEscalation component) { int value = component.dataBuffer.Period.Extend;

				if(value != 0)
					return value;

				return EmptyValue;
			}

			protected override void CoreSetValue(RateEscalation component, BOPropertyValue<int> value) 
				=> component.dataBuffer.Period.Extend = (short)value.Value;
		
			private static readonly ExtendProperty sharedDescriptor = new ExtendProperty();
		}
	}
}
