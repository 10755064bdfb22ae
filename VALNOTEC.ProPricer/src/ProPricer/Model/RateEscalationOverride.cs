using System;

namespace VALNOTEC.ProPricer.Model
{
	using Core;
	using Core.DataBuffers;
	using Core.EntityModels;
	using Data;
	using Data.Core.DTO;
	using General;
	using General.Rules;


	/// <summary>
	/// Defines an override of the <see cref="RateEscalation"/>.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class RateEscalationOverride : ChildEntity<BusinessObject, RateEscalationOverrideCollection, RateEscalationOverride,
		RateEscalationData, RateEscalationDataBuffer, BOEditContext<RateEscalationDataBuffer>>.BMObject, IRateEscalation, IRateEscalationCore
	{
		// reference constructor
		RateEscalationOverride() { }


		#region implementation of 'ICoreComponent'

		/// <summary>
		/// Every permission request is turned into an edit request before it reaches the base
		/// class, so any access to an override is checked as an edit.
		/// </summary>
		protected override void DemandPermissionsCore(PermissionSet items)
		{
			base.DemandPermissionsCore(items.ToEdit());
		}

		#endregion

		#region overrides

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// The base initialization runs first, then the buffer is reset to its new-item
			// defaults, so the buffer values win over anything the base set.
			dataBuffer.InitializeNew();
		}

		protected override void UpdateContent(RateEscalationData source)
		{
			// Incoming data is converted with the internal timescale, not the public Timescale, so
			// stored periods stay in the definition's internal unit.
			dataBuffer.UpdateContent(ref source, InternalTimescale);
		}

		protected override void PushContent(ref RateEscalationData target)
		{
			dataBuffer.PushContent(ref target);
		}

		protected override bool DataEquals(RateEscalationDataBuffer x, RateEscalationDataBuffer y)
		{
			return RateEscalationDataBuffer.DataEquals(x, y);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		/// <summary>
		/// Gets the definition of the <see cref="RateEscalationOverride"/> component.
		/// </summary>
		public StandardRateOverrideDefinition Definition
		{
			get { return parentCollection.Definition; }
		}

		/// <inheritdoc />
		public TimeUnit Timescale
		{
			get { return Definition.Timescale; }
		}

		/// <summary>
		/// Gets or sets the base date of the rate escalation
		/// </summary>
		public TimeFrame BaseDate
		{
			// Reads and writes go through the shared descriptors so that unit conversion, ranges
			// and required checks apply the same way as in generic property access.
			get { return BaseDateProperty.GetDescriptor().GetValue(this); }
			set { BaseDateProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the base rate for the rate escalation.
		/// </summary>
		public double? BaseRate
		{
			get { return BaseRateProperty.GetDescriptor().GetNullableValue(this); }
			set { BaseRateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Gets the actual base rate used during rate escalation.<br />
		/// This corresponds to the escalated rate of a previous escalation or the default escalated rate.
		/// </summary>
		public double ActualBaseRate
		{
			get
			{
				// The accessible scope makes sure the parent is accessible before the calculation
				// reads the sibling escalations of the collection.
				using (var scope = OpenAccessibleScope())
					return RateEscalationCalcHelper.GetActualBaseRate(this, parentCollection.GetCalcSourceEscalations());
			}
		}

		/// <summary>
		/// Gets or sets the factor how to modify the base value the escalation rate follows.
		/// </summary>
		public Double Factor
		{
			get { return FactorProperty.GetDescriptor().GetValue(this); }
			set { FactorProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the step in <see cref="TimeFrame"/> after which the rate escalates again.<br />
		/// Value 0 correspond to no repetition.
		/// </summary>
		public Int32 Step
		{
			get { return StepProperty.GetDescriptor().GetValue(this); }
			set { StepProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the time how long this escalation should repeat until <see cref="Step"/>.
		/// </summary>
		public Int32 Extend
		{
			get { return ExtendProperty.GetDescriptor().GetValue(this); }
			set { ExtendProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets the effective escalation period.
		/// </summary>
		public TimePeriod Period
		{
			// The period starts at BaseDate and spans Extend time frames; with BaseDate at frame
			// 10 and Extend 4 the period begins at frame 10 and has length 4.
			get { return new TimePeriod(BaseDate, Extend); }
		}

		#region implemention of 'IRateSource'

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		IRateProvider IRateSource.Provider
		{
			get { return Definition.Provider; }
		}

		#endregion

		#region internals

		internal TimeUnit InternalTimescale
		{
			get { return Definition.InternalTimescale; }
		}

		#endregion

		#region implementation of 'IRateEscalationCore'

		TimeFrame? IRateEscalationCore.BaseDate
		{
			// The interface members read the raw buffer, bypassing the descriptors, so BaseDate
			// may be null here and Extend may be 0 instead of empty.
			get { return dataBuffer.Period.BaseDate; }
		}

		Int32 IRateEscalationCore.Extend
		{
			get { return dataBuffer.Period.Extend; }
		}

		Double? IRateEscalationCore.BaseRate
		{
			get { return dataBuffer.BaseRate; }
		}

		Int32 IRateEscalationCore.Step
		{
			get { return dataBuffer.Step; }
		}

		Double IRateEscalationCore.Factor
		{
			get { return dataBuffer.Factor; }
		}

		#endregion

		/// <summary>
		/// Base date and extend are required, the base date must be unique within the collection,
		/// and base date and extend are checked together.
		/// </summary>
		static readonly BOValidationRule[] rules = {
			new BORequiredPropertyRule(BaseDateProperty.GetDescriptor()),
			new BORequiredPropertyRule(ExtendProperty.GetDescriptor()),
			new BOUniqueKeyRule<TimeFrame>(BaseDateProperty.GetDescriptor()),
			new BOBaseDateExtendRule(BaseDateProperty.GetDescriptor(), ExtendProperty.GetDescriptor())
		};

		sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Any identifier not mapped here falls through to the base lookup.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.BaseDate)
					return BaseDateProperty.GetDescriptor();
				if (propertyId == PropertyIds.BaseRate)
					return BaseRateProperty.GetDescriptor();
				if (propertyId == PropertyIds.Factor)
					return FactorProperty.GetDescriptor();
				if (propertyId == PropertyIds.Step)
					return StepProperty.GetDescriptor();
				if (propertyId == PropertyIds.Extend)
					return ExtendProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Represents the descriptor for the <see cref="BaseDate"/> property.
		/// </summary>
		public sealed class BaseDateProperty : BOSystemDatePropertyDescriptor<RateEscalationOverride>
		{
			/// <inheritdoc cref="GetDescriptor" />
			public static BaseDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			static readonly BaseDateProperty sharedDescriptor = new BaseDateProperty();

			BaseDateProperty() : base(PropertyIds.BaseDate) { }

			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override TimeUnit CoreGetUnit(RateEscalationOverride component)
			{
				return component.Timescale;
			}

			protected override BOPropertyValue<TimeFrame> CoreGetValue(RateEscalationOverride component)
			{
				return component.dataBuffer.Period.BaseDate.ToPropertyValue();
			}

			protected override void CoreSetValue(RateEscalationOverride component, BOPropertyValue<TimeFrame> value)
			{
				component.dataBuffer.Period.BaseDate = value.Value;
			}
		}

		/// <summary>
		/// Represents the descriptor for the <see cref="BaseRate"/> property.
		/// </summary>
		public sealed class BaseRateProperty : StandardRateOverrideDefinition.Properties.RateProperty<RateEscalationOverride>
		{
			/// <inheritdoc cref="GetDescriptor" />
			public static BaseRateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			static readonly BaseRateProperty sharedDescriptor = new BaseRateProperty();

			BaseRateProperty() : base(PropertyIds.BaseRate) { }

			protected override StandardRateOverrideDefinition GetDefiniton(RateEscalationOverride component)
			{
				return component.Definition;
			}

			protected override ValueRange<Double> CoreGetRange(RateEscalationOverride component)
			{
				// Both bounds are null, so the base rate accepts any value.
				return Range(null, null, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<Double> CoreGetValue(RateEscalationOverride component)
			{
				return component.dataBuffer.BaseRate.ToPropertyValue();
			}

			protected override void CoreSetValue(RateEscalationOverride component, BOPropertyValue<Double> value)
			{
				component.dataBuffer.BaseRate = value.ToNullable();
			}
		}

		/// <summary>
		/// Represents the descriptor for the <see cref="Factor"/> property.
		/// </summary>
		public sealed class FactorProperty : BODecimalPropertyDescriptor<RateEscalationOverride>
		{
			/// <inheritdoc cref="GetDescriptor" />
			public static FactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			static readonly FactorProperty sharedDescriptor = new FactorProperty();

			FactorProperty() : base(PropertyIds.Factor) { }

			protected override Int32? CoreGetPrecision(RateEscalationOverride component)
			{
				return component.Definition.GetFactorPrecision();
			}

			protected override BOPropertyValue<Double> CoreGetValue(RateEscalationOverride component)
			{
				// Factor has no range, and its displayed precision comes from the definition.
				return component.dataBuffer.Factor;
			}

			protected override void CoreSetValue(RateEscalationOverride component, BOPropertyValue<Double> value)
			{
				component.dataBuffer.Factor = value.Value;
			}
		}

		/// <summary>
		/// Represents the descriptor for the <see cref="Step"/> property.
		/// </summary>
		public sealed class StepProperty : BOIntegerPropertyDescriptor<RateEscalationOverride, Int32>
		{
			/// <inheritdoc cref="GetDescriptor" />
			public static StepProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			static readonly StepProperty sharedDescriptor = new StepProperty();

			StepProperty() : base(PropertyIds.Step) { }

			protected override ValueRange<Int32> CoreGetRange(IComponentContext context)
			{
				// Step accepts 0 to Int16.MaxValue inclusive; 0 means the escalation does not
				// repeat.
				return Range(0, Int16.MaxValue, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<Int32> CoreGetValue(RateEscalationOverride component)
			{
				return component.dataBuffer.Step;
			}

			protected override void CoreSetValue(RateEscalationOverride component, BOPropertyValue<Int32> value)
			{
				// The cast to Int16 fits because the range keeps the value at or below
				// Int16.MaxValue.
				component.dataBuffer.Step = (Int16)value.Value;
			}
		}

		/// <summary>
		/// Represents the descriptor for the <see cref="Extend"/> property.
		/// </summary>
		public sealed class ExtendProperty : BOIntegerPropertyDescriptor<RateEscalationOverride, Int32>
		{
			/// <inheritdoc cref="GetDescriptor" />
			public static ExtendProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			static readonly ExtendProperty sharedDescriptor = new ExtendProperty();

			ExtendProperty() : base(PropertyIds.Extend) { }

			protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override ValueRange<Int32> CoreGetRange(IComponentContext context)
			{
				// The bounds are exclusive, so Extend must be between 1 and Int16.MaxValue minus
				// 1.
				return Range(0, Int16.MaxValue, RangeBounds.Exclusive);
			}

			protected override BOPropertyValue<Int32> CoreGetValue(RateEscalationOverride component)
			{
				var value = component.DataBuffer.Period.Extend;
				// A stored extend of 0 is shown as empty, so the required rule reports an unset
				// extend instead of accepting 0.
				return value == 0 ? EmptyValue : value;
			}

			protected override void CoreSetValue(RateEscalationOverride component, BOPropertyValue<Int32> value)
			{
				component.dataBuffer.Period.Extend = (Int16)value.Value;
			}
		}
	}
}
