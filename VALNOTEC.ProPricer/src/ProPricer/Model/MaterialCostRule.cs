/*
 * Holds one material cost rule's criteria in a data buffer, copies them to and from a
 * MaterialCostRuleData object, and checks them with a shared set of validation rules. Reads and
 * writes, including the public properties at the end, go through one shared descriptor per
 * property. These descriptors keep linked fields consistent: a lead-time priority needs a source
 * type that supports it, and a range factor only has meaning under range matching.
 * UniqueContentRule compares the rule with its siblings in the parent collection. Referencing a
 * rule pins its parent, and dereferencing it unpins the parent.
 */
using System;
using System.Windows;
using VALNOTEC.Core;
using VALNOTEC.ProPricer;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

// ReSharper disable CheckNamespace
namespace VALNOTEC.ProPricer.Model
{
	#region MaterialCostRule

	[BODescriptorType(typeof(MaterialCostRule.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	public sealed partial class MaterialCostRule : BusinessEntity<MaterialCostRuleSet, MaterialCostRuleCollection, MaterialCostRule, MaterialCostRuleData, MaterialCostRuleDataBuffer, BOEditContext<MaterialCostRuleDataBuffer>>.BMObject
	{
		#region Construct/Initialize

		/// <summary>
		/// One static array serves every instance. The range-factor rule's AdditionalDependency
		/// returns true for QuantityMatch, so that rule is also tied to changes of the matching
		/// mode and not just to the factor itself.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
				new BORequiredPropertyRule(Properties.QuantityRangeFactorProperty.GetDescriptor())
					{
						AdditionalDependency = propertyId => 
							propertyId.IsAnyOf(PropertyIds.QuantityMatch)
					},
				new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
				new UniqueContentRule(),
			};

		private MaterialCostRule() { }

		protected sealed override string GetComponentTitle()
		{
			return dataBuffer.ActualName;
		}

		/// <summary>
		/// The base initializer runs first so these defaults override whatever it sets. A new rule
		/// starts as quote-sourced, lowest-cost and exact-match, with every status and location
		/// filter set to Any. QuantityRangeFactor and MaxMonthsSince are not set here.
		/// </summary>
		protected sealed override void OnInitializeNew()
		{
			base.OnInitializeNew();

			dataBuffer.SourceType = MaterialCostSourceType.Quote;
			dataBuffer.SourcePriority = MaterialCostSourcePriority.LowestCost;
			dataBuffer.SourceStatus = Any.Value;
			dataBuffer.VendorStatus = Any.Value;
			dataBuffer.VendorLocation = Any.Value;
			dataBuffer.QuantityMatch = MaterialCostSourceQuantityMatch.Exact;
		}

		/// <summary>
		/// The three filter fields are converted with ToFilterValue, each paired with its enum's
		/// Undefined or Unknown member. PushContent reverses this with ToValue and the same
		/// members, so the two methods must be kept in step. SourceType is copied raw, and its
		/// "any" case is handled in SourceTypeProperty instead.
		/// </summary>
		protected sealed override void UpdateContent(MaterialCostRuleData source)
		{
			dataBuffer.Name = source.Name;
			dataBuffer.SourceType = source.SourceType;
			dataBuffer.SourcePriority = source.SourcePriority;
			dataBuffer.SourceStatus = source.SourceStatus.ToFilterValue(MaterialCostSourceStatus.Undefined).Value;
			dataBuffer.VendorStatus = source.VendorStatus.ToFilterValue(VALNOTEC.ProPricer.Data.VendorStatus.Unknown).Value;
			dataBuffer.VendorLocation = source.VendorLocation.ToFilterValue(LocationType.Undefined).Value;
			dataBuffer.QuantityMatch = source.QuantityMatch;
			dataBuffer.QuantityRangeFactor = source.QuantityRangeFactor;
			dataBuffer.MaxMonthsSince = source.MaxMonthsSince;
		}

		/// <summary>
		/// This mirrors UpdateContent field for field. A field added to one method must also be
		/// added to the other, or it will not survive a load and save.
		/// </summary>
		protected sealed override void PushContent(MaterialCostRuleData target)
		{
			target.Name = dataBuffer.Name;
			target.SourceType = dataBuffer.SourceType;
			target.SourcePriority = dataBuffer.SourcePriority;
			target.SourceStatus = dataBuffer.SourceStatus.ToValue(MaterialCostSourceStatus.Undefined);
			target.VendorStatus = dataBuffer.VendorStatus.ToValue(VALNOTEC.ProPricer.Data.VendorStatus.Unknown);
			target.VendorLocation = dataBuffer.VendorLocation.ToValue(LocationType.Undefined);
			target.QuantityMatch = dataBuffer.QuantityMatch;
			target.QuantityRangeFactor = dataBuffer.QuantityRangeFactor;
			target.MaxMonthsSince = dataBuffer.MaxMonthsSince;
		}

		#endregion

		#region Validation

		/// <summary>
		/// Marks the master data as modified when the buffer's data differs from the edit context's
		/// original buffer. The base method then updates its own flags.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));

			base.UpdateModificationFlags();
		}

		#endregion

		#region State Management

		/// <summary>
		/// Pins the parent while this rule is referenced. OnDereferenced releases it, so every
		/// reference must be paired with a dereference.
		/// </summary>
		internal override void OnReferenced()
		{
			Parent.Pin();
		}

		internal override void OnDereferenced()
		{
			base.OnDereferenced();

			Parent.Unpin();
		}

		#endregion

		#region External Operations

		/// <summary>
		/// Returns the shared static array, not a copy.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		internal sealed override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			return
				sender is BOUniqueNameRule && !NameType.IsManual() || // skip unless "manual" name mode
				base.ValidateUniqueKeyRule(sender, ref errorInfo);
		}

		#endregion
	}
	#endregion
	#region MaterialCostRule.UniqueContentRule

	partial class MaterialCostRule
	{
		/// <summary>
		/// Fails when another rule in the same collection has identical criteria.
		/// </summary>
		public sealed class UniqueContentRule : BOValidationRule
		{
			internal UniqueContentRule() { }

			/// <summary>
			/// Lists every content property except Name, so renaming a rule does not tie it to this
			/// rule.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(
					PropertyIds.SourceType,
					PropertyIds.SourcePriority,
					PropertyIds.SourceStatus,
					PropertyIds.VendorStatus,
					PropertyIds.VendorLocation,
					PropertyIds.QuantityMatch,
					PropertyIds.QuantityRangeFactor,
					PropertyIds.MaxMonthsSince);
			}

			/// <summary>
			/// Scans the whole parent collection and skips this rule by reference comparison. The
			/// first sibling whose buffer content matches sets the message and fails the check.
			/// Each call costs time linear in the collection size.
			/// </summary>
			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var ruleComponent = (MaterialCostRule)component;

				foreach (var other in ruleComponent.ParentCollection.ItemsCore())
				{
					if (other != ruleComponent && ruleComponent.dataBuffer.ContentEquals(other.dataBuffer))
					{
						errorInfo.Message = BOExceptionMessage.UniquenessViolated_MaterialCostRule;
						return false;
					}
				}

				return true;
			}
		}
	}
	#endregion
	#region MaterialCostRule.Descriptor

	partial class MaterialCostRule
	{
		// descriptor for meta-data determination

		#region Descriptor

		internal sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps each property id to its shared descriptor, and unknown ids fall through to the
			/// base descriptor. A new property needs a branch here as well as a class in
			/// Properties.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
				{
					return Properties.NameProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.SourceType)
				{
					return Properties.SourceTypeProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.SourcePriority)
				{
					return Properties.SourcePriorityProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.SourceStatus)
				{
					return Properties.SourceStatusProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.VendorStatus)
				{
					return Properties.VendorStatusProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.VendorLocation)
				{
					return Properties.VendorLocationProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.QuantityMatch)
				{
					return Properties.QuantityMatchProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.QuantityRangeFactor)
				{
					return Properties.QuantityRangeFactorProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.MaxMonthsSince)
				{
					return Properties.MaxMonthsSinceProperty.GetDescriptor();
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion
	}
	#endregion
	#region MaterialCostRule.Properties

	partial class MaterialCostRule
	{
		// generic properties for direct display

		public abstract class Properties : BusinessObject.Properties
		{
			protected Properties() { }

			#region Base Properties

			#region NameProperty

			public sealed class NameProperty : BONamePropertyDescriptor<MaterialCostRule>
			{
				private NameProperty() { }

				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				{
					return BOPropertyDescription.RuleName.Value;
				}

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// The component overloads give the per-rule answer, based on the name mode shared
				/// through the parent collection. Under "none" the name is undefined, under
				/// autogenerate it is calculable, and under manual it is required.
				/// </summary>
				protected override bool CoreIsUndefined(MaterialCostRule component)
				{
					return component.NameType.IsNone();
				}

				protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsCalculable(MaterialCostRule component)
				{
					return component.NameType.IsAutogenerate();
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsRequired(MaterialCostRule component)
				{
					return component.NameType.IsManual();
				}

				/// <summary>
				/// Reads ActualName, while CoreSetValue writes Name.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.ActualName;
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Name = value.Value;
				}

				/// <summary>
				/// A single instance per descriptor type, and GetDescriptor always returns it.
				/// </summary>
				private static readonly NameProperty sharedDescriptor = new NameProperty();
			}

			#endregion
			#region SourceTypeProperty

			public sealed class SourceTypeProperty : BOEnumPropertyDescriptor<MaterialCostRule, MaterialCostSourceType>
			{
				private SourceTypeProperty() : base (PropertyIds.SourceType) { }

				public static SourceTypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override bool CoreIsFilterValueType()
				{
					return true;
				}

				/// <summary>
				/// The enum's default value is reported as Any, and CoreSetValue stores Any as
				/// Undefined. This round trip holds only while Undefined is the default member.
				/// </summary>
				protected override BOPropertyValue<MaterialCostSourceType> CoreGetValue(MaterialCostRule component)
				{
					var value = component.dataBuffer.SourceType;
					return value == default(MaterialCostSourceType) ? AnyValue : value;
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<MaterialCostSourceType> value)
				{
					var dataBuffer = component.dataBuffer;

					dataBuffer.SourceType = value.IsAny ? MaterialCostSourceType.Undefined : value.Value;

					// If the new source type cannot support lead time, a LeadTime priority falls
					// back to LowestCost. This keeps the rule that SourcePriorityProperty enforces
					// when the priority itself is set.
					if (dataBuffer.SourcePriority == MaterialCostSourcePriority.LeadTime && !dataBuffer.SourceType.SupportsLeadTime())
					{
						dataBuffer.SourcePriority = MaterialCostSourcePriority.LowestCost;
					}
				}

				private static readonly SourceTypeProperty sharedDescriptor = new SourceTypeProperty();
			}

			#endregion
			#region SourcePriorityProperty

			public sealed class SourcePriorityProperty : BOEnumPropertyDescriptor<MaterialCostRule, MaterialCostSourcePriority>
			{
				private SourcePriorityProperty() : base (PropertyIds.SourcePriority) { }

				public static SourcePriorityProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override BOPropertyValue<MaterialCostSourcePriority> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.SourcePriority;
				}

				/// <summary>
				/// The base check runs first. Then LeadTime is rejected with an
				/// InvalidCastException when the current source type does not support it. Callers
				/// must therefore set a suitable SourceType before setting a LeadTime priority.
				/// </summary>
				protected override void EnsureValidValue(MaterialCostRule component, BOPropertyValue<MaterialCostSourcePriority> value)
				{
					base.EnsureValidValue(component, value);

					if (value.Value == MaterialCostSourcePriority.LeadTime && !component.dataBuffer.SourceType.SupportsLeadTime())
					{
						throw new InvalidCastException();
					}
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<MaterialCostSourcePriority> value)
				{
					component.dataBuffer.SourcePriority = value.Value;
				}

				private static readonly SourcePriorityProperty sharedDescriptor = new SourcePriorityProperty();
			}

			#endregion
			#region SourceStatusProperty

			public sealed class SourceStatusProperty : BOEnumPropertyDescriptor<MaterialCostRule, MaterialCostSourceStatus>
			{
				private SourceStatusProperty() : base (PropertyIds.SourceStatus) { }

				public static SourceStatusProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override bool CoreIsFilterValueType()
				{
					return true;
				}

				/// <summary>
				/// The stored filter value is converted to a property value for reading.
				/// CoreSetValue converts it back with ToFilterValue, so Any and concrete statuses
				/// both round-trip.
				/// </summary>
				protected override BOPropertyValue<MaterialCostSourceStatus> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.SourceStatus.ToPropertyValue();
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<MaterialCostSourceStatus> value)
				{
					component.dataBuffer.SourceStatus = value.ToFilterValue().Value;
				}

				private static readonly SourceStatusProperty sharedDescriptor = new SourceStatusProperty();
			}

			#endregion
			#region VendorStatusProperty

			public sealed class VendorStatusProperty : BOEnumPropertyDescriptor<MaterialCostRule, VendorStatus>
			{
				private VendorStatusProperty() : base (PropertyIds.VendorStatus) { }

				public static VendorStatusProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override bool CoreIsFilterValueType()
				{
					return true;
				}

				/// <summary>
				/// Uses the same filter conversion pattern as SourceStatusProperty.
				/// </summary>
				protected override BOPropertyValue<VendorStatus> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.VendorStatus.ToPropertyValue();
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<VendorStatus> value)
				{
					component.dataBuffer.VendorStatus = value.ToFilterValue().Value;
				}

				private static readonly VendorStatusProperty sharedDescriptor = new VendorStatusProperty();
			}

			#endregion
			#region VendorLocationProperty

			public sealed class VendorLocationProperty : BOEnumPropertyDescriptor<MaterialCostRule, LocationType>
			{
				private VendorLocationProperty() : base (PropertyIds.VendorLocation) { }

				public static VendorLocationProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override bool CoreIsFilterValueType()
				{
					return true;
				}

				/// <summary>
				/// Uses the same filter conversion pattern as SourceStatusProperty, applied to the
				/// vendor location.
				/// </summary>
				protected override BOPropertyValue<LocationType> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.VendorLocation.ToPropertyValue();
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<LocationType> value)
				{
					component.dataBuffer.VendorLocation = value.ToFilterValue().Value;
				}

				private static readonly VendorLocationProperty sharedDescriptor = new VendorLocationProperty();
			}

			#endregion
			#region QuantityMatchProperty

			public sealed class QuantityMatchProperty : BOEnumPropertyDescriptor<MaterialCostRule, MaterialCostSourceQuantityMatch>
			{
				private QuantityMatchProperty() : base (PropertyIds.QuantityMatch) { }

				public static QuantityMatchProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override BOPropertyValue<MaterialCostSourceQuantityMatch> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.QuantityMatch;
				}

				/// <summary>
				/// Leaving Range mode clears the factor to null. This matches
				/// QuantityRangeFactorProperty, which treats the factor as undefined in any other
				/// mode, so no stale factor remains.
				/// </summary>
				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<MaterialCostSourceQuantityMatch> value)
				{
					var dataBuffer = component.dataBuffer;

					dataBuffer.QuantityMatch = value.Value;

					if (dataBuffer.QuantityMatch != MaterialCostSourceQuantityMatch.Range)
					{
						dataBuffer.QuantityRangeFactor = null;
					}
				}

				private static readonly QuantityMatchProperty sharedDescriptor = new QuantityMatchProperty();
			}

			#endregion
			#region QuantityRangeFactorProperty

			public sealed class QuantityRangeFactorProperty : BOFactorPropertyDescriptor<MaterialCostRule>
			{
				private QuantityRangeFactorProperty() : base (PropertyIds.QuantityRangeFactor) { }

				public static QuantityRangeFactorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				/// <summary>
				/// The factor is undefined whenever the match mode is anything other than Range.
				/// </summary>
				protected override bool CoreIsUndefined(MaterialCostRule component)
				{
					return component.dataBuffer.QuantityMatch != MaterialCostSourceQuantityMatch.Range;
				}

				/// <summary>
				/// The allowed range is 0 to 2, and only the upper bound, 2, is named as included.
				/// Values are shown with a precision of 3.
				/// </summary>
				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					return Range(0, 2, RangeBounds.IncludeMax);
				}

				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return 3;
				}

				/// <summary>
				/// The buffer holds a nullable double, and ToPropertyValue turns a null factor into
				/// a property value.
				/// </summary>
				protected override BOPropertyValue<double> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.QuantityRangeFactor.ToPropertyValue();
				}

				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<double> value)
				{
					component.dataBuffer.QuantityRangeFactor = value.Value;
				}

				private static readonly QuantityRangeFactorProperty sharedDescriptor = new QuantityRangeFactorProperty();
			}

			#endregion
			#region MaxMonthsSinceProperty

			public sealed class MaxMonthsSinceProperty : BOIntegerPropertyDescriptor<MaterialCostRule, int>
			{
				private MaxMonthsSinceProperty() : base (PropertyIds.MaxMonthsSince) { }

				public static MaxMonthsSinceProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// Accepts 1 to 1200 months inclusive, which is up to 100 years.
				/// </summary>
				protected override ValueRange<int> CoreGetRange(IComponentContext context)
				{
					return Range(1, 1200, RangeBounds.Inclusive);
				}

				protected override BOPropertyValue<int> CoreGetValue(MaterialCostRule component)
				{
					return component.dataBuffer.MaxMonthsSince.ToPropertyValue();
				}

				/// <summary>
				/// ToNullable lets a cleared value be stored as null, so "no limit" is kept as the
				/// absence of a value.
				/// </summary>
				protected override void CoreSetValue(MaterialCostRule component, BOPropertyValue<int> value)
				{
					component.dataBuffer.MaxMonthsSince = value.ToNullable();
				}

				private static readonly MaxMonthsSinceProperty sharedDescriptor = new MaxMonthsSinceProperty();
			}

			#endregion
			#endregion
		}
	}
	#endregion
	#region MaterialCostRule - Identification

	partial class MaterialCostRule : IIdProvider, IIdProvider<EntityId>, INameProvider, IEditableNameProvider, IPositionProvider
	{
		#region Priority

		/// <summary>
		/// Priority is the rule's index in its collection. IPositionProvider exposes the same
		/// number.
		/// </summary>
		public int Priority
		{
			get { return index; }
		}

		int IPositionProvider.Position
		{
			get { return Priority; }
		}

		#endregion
		#region Identification

		/// <summary>
		/// The name mode belongs to the parent collection, so all rules in one collection share it.
		/// </summary>
		internal MaterialCostRuleNameType NameType
		{
			get { return parentCollection.NameType; }
		}

		/// <summary>
		/// Goes through the descriptor so its checks and conversions apply. Reading returns
		/// ActualName.
		/// </summary>
		public string Name
		{
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// The buffer is read inside an accessible scope, which the using block disposes even if
		/// GetDescription throws.
		/// </summary>
		public string GetDescription()
		{
			using (OpenAccessibleScope())
			{
				return dataBuffer.GetDescription();
			}
		}

		/// <summary>
		/// With no names, the id is the one-based position; for example, index 0 yields "1".
		/// Otherwise the id is ActualName.
		/// </summary>
		internal string GetUniqueId()
		{
			using (OpenAccessibleScope())
			{
				return 
					NameType == MaterialCostRuleNameType.None ? (index + 1).ToString() :
					dataBuffer.ActualName;
			}
		}

		#endregion
		#region Content

		/// <summary>
		/// Each content setter goes through its descriptor. That applies the side effects described
		/// above: resetting the priority when the source type changes and clearing the range factor
		/// when the match mode changes. It also applies the check that throws on an unsupported
		/// lead-time priority.
		/// </summary>
		public FilterValue<MaterialCostSourceType> SourceType
		{
			get { return Properties.SourceTypeProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { Properties.SourceTypeProperty.GetDescriptor().SetFilterValue(this, value); }
		}

		public MaterialCostSourcePriority SourcePriority
		{
			get { return Properties.SourcePriorityProperty.GetDescriptor().GetValue(this); }
			set { Properties.SourcePriorityProperty.GetDescriptor().SetValue(this, value); }
		}

		public FilterValue<MaterialCostSourceStatus> SourceStatus
		{
			get { return Properties.SourceStatusProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { Properties.SourceStatusProperty.GetDescriptor().SetFilterValue(this, value); }
		}

		public FilterValue<VendorStatus> VendorStatus
		{
			get { return Properties.VendorStatusProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { Properties.VendorStatusProperty.GetDescriptor().SetFilterValue(this, value); }
		}

		public FilterValue<LocationType> VendorLocation
		{
			get { return Properties.VendorLocationProperty.GetDescriptor().GetFilterValue(this).Value; }
			set { Properties.VendorLocationProperty.GetDescriptor().SetFilterValue(this, value); }
		}

		/// <summary>
		/// Setting a mode other than Range also clears QuantityRangeFactor.
		/// </summary>
		public MaterialCostSourceQuantityMatch QuantityMatch
		{
			get { return Properties.QuantityMatchProperty.GetDescriptor().GetValue(this); }
			set { Properties.QuantityMatchProperty.GetDescriptor().SetValue(this, value); }
		}

		public double QuantityRangeFactor
		{
			get { return Properties.QuantityRangeFactorProperty.GetDescriptor().GetValue(this); }
			set { Properties.QuantityRangeFactorProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Uses the nullable accessors, so null means no month limit is stored.
		/// </summary>
		public int? MaxMonthsSince
		{
			get { return Properties.MaxMonthsSinceProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.MaxMonthsSinceProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		#endregion
	}
	#endregion
}
