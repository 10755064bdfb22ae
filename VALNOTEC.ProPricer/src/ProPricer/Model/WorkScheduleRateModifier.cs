/*
 * Represents one rate modifier of a work-schedule table element. It stores the position of a
 * burden cost element in the algorithm, an action (multiply or add), a value, and a currency that
 * is only used for additions. Content moves from a RateModifier record into the data buffer
 * through UpdateContent and back through PushContent. Public properties go through shared static
 * descriptors that read and write that buffer and apply the required, type and usage checks. Both
 * deletion and retargeting call EnsureRateModifierNotUsed, which asks the server about usage once
 * the object is persistent.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using static VALNOTEC.ProPricer.Data.Core.DTO.WorkScheduleTableElementData;
	using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;
	using VALNOTEC.ProPricer.Model.Operations;

	[BODescriptorType(typeof(Descriptor))]
	public sealed class WorkScheduleRateModifier :
		ChildEntity<WorkScheduleTableElement, WorkScheduleRateModifierCollection, WorkScheduleRateModifier, RateModifier,
			RateModifierDataBuffer, BOEditContext<RateModifierDataBuffer>>.BMObject, ICurrencyProvider,
		ILibraryCurrencyChangeTarget
	{
		private WorkScheduleRateModifier()
		{
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// New modifiers start as Multiply, so the currency stays undefined (see
			// CurrencyProperty.CoreIsUndefined) until the action becomes Add.
			this.dataBuffer.Action = RateModifierAction.Multiply;
		}

		protected override void UpdateContent(RateModifier source)
		{
			this.dataBuffer.AlgoElementPosition = source.AlgorithmElementPosition;
			this.dataBuffer.Action = source.Action;
			this.dataBuffer.Value = source.Value;
			// A null CurrencyId leaves the buffer currency null; otherwise the id is resolved
			// against the workspace's currency list.
			this.dataBuffer.Currency = source.CurrencyId != null ? this.ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
		}

		protected override void PushContent(ref RateModifier target)
		{
			// Reading .Value on an empty nullable throws, so pushing needs a position; the
			// required rule on RateModifierProperty reports a missing one during validation.
			target.AlgorithmElementPosition = this.dataBuffer.AlgoElementPosition.Value;
			target.Action = this.dataBuffer.Action;
			target.Value = this.dataBuffer.Value;
			target.CurrencyId = this.dataBuffer.Currency?.Id;
		}

		protected override bool DataEquals(RateModifierDataBuffer x, RateModifierDataBuffer y)
		{
			return x.AlgoElementPosition == y.AlgoElementPosition && x.Action == y.Action && x.Value == y.Value &&
				x.Currency == y.Currency;
		}

		internal override void EnsureCanDelete()
		{
			base.EnsureCanDelete();

			// Deletion is refused while the server reports that the targeted burden cost element
			// is in use.
			this.EnsureRateModifierNotUsed();
		}

		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			var parent = this.parentCollection;
			// Passing this as the excluded item skips the object itself, so only another modifier
			// with the same position counts as a duplicate.
			var duplicateModifier = parent.FindCore(this.dataBuffer.AlgoElementPosition, this);

			if (duplicateModifier != null)
			{
				sender.SetErrorInfo(this, ref errorInfo);
				return false;
			}

			return true;
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		internal void EnsureRateModifierNotUsed()
		{
			// Without a position there is nothing to look up, and an object that is not persistent
			// has no server-side usage to check.
			if (this.dataBuffer.AlgoElementPosition == null || !this.IsPersistent())
				return;

			// The usage info loads synchronously in its constructor, so EnsureNoUsage inspects a
			// result that is already filled.
			var usageGroup = new RateModifierUsageInfo(this.Parent, this.dataBuffer.AlgoElementPosition.Value);
			ObjectUsageInfo.EnsureNoUsage(usageGroup);
		}

		bool ILibraryCurrencyChangeTarget.NeedsChange()
		{
			// Only Add modifiers without their own currency are rescaled. Multiply values are
			// factors, and Add values with an explicit currency keep that currency.
			return this.dataBuffer.Action == RateModifierAction.Add && this.dataBuffer.Currency == null;
		}

		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
		{
			const int RM_VALUE_ROUND = 14;
			// Example: a value of 10 with an exchange rate of 1.1 gives 11.000000000000002 in
			// double arithmetic, and rounding to 14 places yields 11.
			this.dataBuffer.Value = PPMath.Round(this.dataBuffer.Value * operation.GetExchangeRate(), RM_VALUE_ROUND);
		}

		public BurdenCostElement RateModifier
		{
			get => RateModifierProperty.GetDescriptor().GetValue(this);
			set => RateModifierProperty.GetDescriptor().SetValue(this, value);
		}

		public RateModifierAction Action
		{
			get => ActionProperty.GetDescriptor().GetValue(this);
			set => ActionProperty.GetDescriptor().SetValue(this, value);
		}

		public double Value
		{
			get => ValueProperty.GetDescriptor().GetValue(this);
			set => ValueProperty.GetDescriptor().SetValue(this, value);
		}

		public Currency Currency
		{
			// The getter uses GetActualValue rather than GetValue, so it returns null unless
			// Action is Add (see GetActualValueCore).
			get => CurrencyProperty.GetDescriptor().GetActualValue(this);
			set => CurrencyProperty.GetDescriptor().SetValue(this, value);
		}

		#region Property: RateModifier

		public sealed class RateModifierProperty : BOPropertyDescriptor<WorkScheduleRateModifier, BurdenCostElement>
		{
			public static new RateModifierProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private RateModifierProperty() : base(PropertyIds.RateModifier)
			{
			}

			#region IsRequired

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			#endregion

			#region GetValue

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(WorkScheduleRateModifier component)
			{
				// The buffer keeps only the position, so the BurdenCostElement is looked up in the
				// Algorithm of the parent's parent on every read.
				return component.dataBuffer.AlgoElementPosition == null
					? null
					: component.Parent.Parent.Algorithm.BurdenCostElements[component.dataBuffer.AlgoElementPosition.Value];
			}

			#endregion

			#region SetValue

			protected override void EnsureValidValue(WorkScheduleRateModifier component, BOPropertyValue<BurdenCostElement> value)
			{
				base.EnsureValidValue(component, value);

				// Only elements whose type reports IsRateModifier are accepted; a cleared value,
				// which has no HasValue, skips this check.
				if (value.HasValue && !value.Value.Type.IsRateModifier())
					throw new BOPropertyException(component, GetDescriptor(), BOPropertyExceptionMessage.RateModifier_IncompatibleType);

				// Changing the target runs the same usage check as deletion, against the position
				// that is stored now.
				component.EnsureRateModifierNotUsed();
			}

			protected override void CoreSetValue(WorkScheduleRateModifier component, BOPropertyValue<BurdenCostElement> value)
			{
				// Only the position is stored, narrowed to short to match the buffer and
				// RateModifierUsageInfo.
				component.dataBuffer.AlgoElementPosition = (short)value.Value.Position;
			}

			#endregion

			private static readonly RateModifierProperty sharedDescriptor = new RateModifierProperty();
		}

		#endregion

		#region Property: Action

		public sealed class ActionProperty : BOEnumPropertyDescriptor<WorkScheduleRateModifier, RateModifierAction>
		{
			public static new ActionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ActionProperty() : base(PropertyIds.Action)
			{
			}

			#region IsRequired

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			#endregion

			#region GetValue

			protected override BOPropertyValue<RateModifierAction> CoreGetValue(WorkScheduleRateModifier component)
			{
				return component.dataBuffer.Action;
			}

			#endregion

			#region SetValue

			protected override void CoreSetValue(WorkScheduleRateModifier component, BOPropertyValue<RateModifierAction> value)
			{
				component.dataBuffer.Action = value.Value;

				// Leaving Add drops the currency, which keeps the rule that only Add modifiers
				// hold one; NeedsChange and GetActualValueCore test Action for that.
				if (value.Value != RateModifierAction.Add)
					component.dataBuffer.Currency = null;
			}

			#endregion

			private static readonly ActionProperty sharedDescriptor = new ActionProperty();
		}

		public sealed class ActionRequiredRule : BORequiredPropertyRule
		{
			internal ActionRequiredRule(IBOEnumPropertyDescriptor<RateModifierAction> property) : base(property)
			{
			}

			/// <summary>
			/// sf is the property held by the base rule; it is cast back here to read the typed
			/// enum value.
			/// </summary>
			private IBOEnumPropertyDescriptor<RateModifierAction> property => (IBOEnumPropertyDescriptor<RateModifierAction>)this.sf;

			protected override bool IsValid(BusinessObject component)
			{
				if (!this.sf.IsRequired(component))
					return true;

				var value = property.GetPropertyValue(component);
				// Besides presence, the enum's default value counts as missing, so
				// default(RateModifierAction) fails even when HasValue is true.
				return value.HasValue && value.Value != default(RateModifierAction);
			}
		}

		#endregion

		#region Property: Value

		public sealed class ValueProperty : BODecimalPropertyDescriptor<WorkScheduleRateModifier>
		{
			public static new ValueProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ValueProperty() : base(PropertyIds.Value)
			{
			}

			#region IsRequired

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			#endregion

			#region GetPrecision

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				// The value is shown and edited with 5 decimals, while currency conversion rounds
				// the stored value to 14.
				return 5;
			}

			#endregion

			#region GetValue

			protected override BOPropertyValue<double> CoreGetValue(WorkScheduleRateModifier component)
			{
				// A stored zero is reported as EmptyValue, so zero reads as not entered rather
				// than as 0.
				return component.dataBuffer.Value == 0 ? EmptyValue : component.dataBuffer.Value;
			}

			#endregion

			#region SetValue

			protected override void CoreSetValue(WorkScheduleRateModifier component, BOPropertyValue<double> value)
			{
				component.dataBuffer.Value = value.Value;
			}

			#endregion

			private static readonly ValueProperty sharedDescriptor = new ValueProperty();
		}

		#endregion

		#region Property: Currency

		public sealed class CurrencyProperty : BOLibraryCurrencyPropertyDescriptor<WorkScheduleRateModifier>
		{
			public static new CurrencyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CurrencyProperty() : base(null)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				// The undefined state is marked dynamic; the per-component overload below decides
				// it.
				return BOPropertyAttribute.Dynamic(false);
			}

			#region IsUndefined

			protected override bool CoreIsUndefined(WorkScheduleRateModifier component)
			{
				// The currency is undefined for Multiply modifiers.
				return component.dataBuffer.Action == RateModifierAction.Multiply;
			}

			#endregion

			#region GetValue

			protected override Currency GetValueCore(WorkScheduleRateModifier component)
			{
				return component.dataBuffer.Currency;
			}

			protected override Currency GetActualValueCore(WorkScheduleRateModifier component)
			{
				// For any action other than Add, null is returned whatever currency is stored.
				return component.dataBuffer.Action == RateModifierAction.Add ? base.GetActualValueCore(component) : null;
			}

			#endregion

			#region SetValue

			protected override void CoreSetValue(WorkScheduleRateModifier component, BOPropertyValue<Currency> value)
			{
				component.dataBuffer.Currency = value.Value;
			}

			#endregion

			private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
		}

		#endregion

		#region RateModifierUsageInfo

		private sealed class RateModifierUsageInfo : ServerObjectUsageInfo
		{
			/// <summary>
			/// Position of the burden cost element whose usage is queried.
			/// </summary>
			private short rateModifier;

			public RateModifierUsageInfo(BusinessEntity target, short rateModifier) :
				this(target, rateModifier, null)
			{
			}

			private RateModifierUsageInfo(BusinessEntity target, short rateModifier, Proposal proposal) :
				base(target, proposal)
			{
				this.rateModifier = rateModifier;
				// Loading happens in the constructor, for both the top-level info and each
				// per-proposal detail.
				this.LoadSynchronized();
			}

			internal override ObjectUsageFunction GetCommand()
			{
				var target = (WorkScheduleTableElement)this.Target;
				// Proposal is null for the info built by the public constructor and set for the
				// details created by GetDetailInfo.
				return new RateModifier_UsageInfo(target.WorkSchedule.Id, target.Parent.Id, this.rateModifier, this.Proposal?.Id);
			}

			internal override ObjectUsageInfo GetDetailInfo(Proposal proposal)
			{
				return new RateModifierUsageInfo(this.Target, this.rateModifier, proposal);
			}
		}

		#endregion

		#region Descriptor

		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps each of the four property ids to its shared descriptor; any other id goes to
			/// the base.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.RateModifier)
					return RateModifierProperty.GetDescriptor();

				if (propertyId == PropertyIds.Action)
					return ActionProperty.GetDescriptor();

				if (propertyId == PropertyIds.Value)
					return ValueProperty.GetDescriptor();

				if (propertyId == PropertyIds.Currency)
					return CurrencyProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Rules

		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(RateModifierProperty.GetDescriptor()),
			new ActionRequiredRule(ActionProperty.GetDescriptor()),
			new BORequiredPropertyRule(ValueProperty.GetDescriptor()),
			new UniqueKeyRule(),
		};

		#region UniqueKeyRule

		public sealed class UniqueKeyRule : BOUniqueKeyRule
		{
			/// <summary>
			/// Two modifiers of the element may not target the same burden cost element.
			/// </summary>
			internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var property = RateModifierProperty.GetDescriptor();
				foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
				{
					// Compares the resolved BurdenCostElement values and skips the component
					// itself by reference. Two modifiers whose target is unset both read null, and
					// object.Equals(null, null) is true, so they also count as duplicates.
					if (!ReferenceEquals(other, component) && Equals(property.GetGenericValue((WorkScheduleRateModifier)other), property.GetGenericValue((WorkScheduleRateModifier)component)))
					{
						SetErrorInfo(component, ref errorInfo);
						return false;
					}
				}
				return true;
			}

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				// The rule is re-evaluated only when the RateModifier property changes.
				return propertyId.IsAnyOf(PropertyIds.RateModifier);
			}

			internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
			{
				var property = RateModifierProperty.GetDescriptor();
				var workScheduleRateModifierByRateModifier = (WorkScheduleRateModifier)component;
				// The error names the RateModifier property, its description and the duplicated
				// value.
				errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(workScheduleRateModifierByRateModifier), property.GetGenericValue(workScheduleRateModifierByRateModifier));
				errorInfo.Message = errorMessage;
			}
		}

		#endregion

		#endregion
	}
}
