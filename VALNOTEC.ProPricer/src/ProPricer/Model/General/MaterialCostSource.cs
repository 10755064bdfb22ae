/*
 * Defines the abstract material cost source entity, which exposes its data through a fixed set of
 * property descriptors and validation rules. Each descriptor is a single shared instance that
 * reads and writes fields of the component's MaterialCostSourceDataBuffer through GetDataBuffer.
 * Descriptor.GetPropertyDescriptor maps a property id to one of those instances, then tries custom
 * fields, then falls back to the base descriptor. Some setters change a second field as well.
 * Setting FromDate on a quote can fill in ToDate, and clearing the vendor resets the lead time.
 * Rules holds one static array of validation rules that is shared by every cost source.
 */
using System;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Represents a cost source for a material.
	/// </summary>
	public abstract class MaterialCostSource : BusinessEntity
	{
		/// <summary>
		/// Casts the component's data buffer directly, so a buffer of any other type throws
		/// InvalidCastException instead of returning null.
		/// </summary>
		internal static MaterialCostSourceDataBuffer GetDataBuffer(IMaterialCostSource target)
		{
			return (MaterialCostSourceDataBuffer)target.Component.DataBuffer;
		}

		/// <summary>
		/// Each subclass supplies the owning material.
		/// </summary>
		internal abstract Material ParentEntity { get; }

		#region Constructors

		internal MaterialCostSource()
		{
		}

		#endregion

		#region Descriptors

		#region Flags Descriptor

		/// <summary>
		/// CostDetails reuses the Detail flag, so loading details also loads cost details. All and
		/// Default are the same combination of master, detail and custom field data, and both hide
		/// the base class values.
		/// </summary>
		internal abstract class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags CustomFields = CoreDataFlags.CustomFields;
			internal const CoreDataFlags CostDetails = CoreDataFlags.Detail;

			internal new const CoreDataFlags All = Master | Detail | CustomFields;
			internal new const CoreDataFlags Default = Master | Detail | CustomFields;

			protected DataFlags()
			{
			}
		}

		#endregion

		#region Business Object Descriptor

		internal class Descriptor : BODescriptor
		{
			/// <summary>
			/// Checks the fixed property ids one by one and returns the shared descriptor of the
			/// first match. Only ids that match none of them reach the custom field lookup and then
			/// the base class.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{

				if (propertyId == Properties.EscalationBaseDateProperty.GetDescriptor().Id)
				{
					return Properties.EscalationBaseDateProperty.GetDescriptor();
				}

				if (propertyId == Properties.EscalationRateProperty.GetDescriptor().Id)
				{
					return Properties.EscalationRateProperty.GetDescriptor();
				}

				if (propertyId == Properties.EnableDeEscalationProperty.GetDescriptor().Id)
				{
					return Properties.EnableDeEscalationProperty.GetDescriptor();
				}

				if (propertyId == Properties.CurrencyProperty.GetDescriptor().Id)
				{
					return Properties.CurrencyProperty.GetDescriptor();
				}

				if (propertyId == Properties.NameProperty.GetDescriptor().Id)
				{
					return Properties.NameProperty.GetDescriptor();
				}

				if (propertyId == Properties.RevisionProperty.GetDescriptor().Id)
				{
					return Properties.RevisionProperty.GetDescriptor();
				}

				if (propertyId == Properties.FromDateProperty.GetDescriptor().Id)
				{
					return Properties.FromDateProperty.GetDescriptor();
				}

				if (propertyId == Properties.ToDateProperty.GetDescriptor().Id)
				{
					return Properties.ToDateProperty.GetDescriptor();
				}

				if (propertyId == Properties.VendorProperty.GetDescriptor().Id)
				{
					return Properties.VendorProperty.GetDescriptor();
				}

				if (propertyId == Properties.MinBuyQtyProperty.GetDescriptor().Id)
				{
					return Properties.MinBuyQtyProperty.GetDescriptor();
				}

				if (propertyId == Properties.CommentsProperty.GetDescriptor().Id)
				{
					return Properties.CommentsProperty.GetDescriptor();
				}

				IBOPropertyDescriptor customFieldDescriptor;

				// Covers the per-field ids of user-defined custom fields, which cannot be listed
				// here.
				if (CustomFieldPropertyDescriptor<Properties.CustomFieldProperty, IMaterialCostSource>.TryGetDescriptor(propertyId, out customFieldDescriptor))
				{
					return customFieldDescriptor;
				}

				// Any id this class does not know is resolved by the base descriptor.
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Properties Descriptor

		public abstract class Properties : BusinessObject.Properties
		{
			internal Properties()
			{
			}

			/// <summary>
			/// Every descriptor below follows the same pattern. It has a private constructor and
			/// one static instance returned by GetDescriptor, so the lookup above and the rules
			/// share one object per property.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<IMaterialCostSource>
			{
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty()
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterialCostSource component)
				{
					return (BOPropertyValue<string>)GetDataBuffer(component).Name;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Name = value.Value;
				}
			}

			public sealed class RevisionProperty : BOPlainTextPropertyDescriptor<IMaterialCostSource>
			{
				private static readonly RevisionProperty sharedDescriptor = new RevisionProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static RevisionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private RevisionProperty()
					: base(PropertyIds.Revision)
				{
				}

				/// <summary>
				/// Revision is always required and is limited to 255 characters by
				/// CoreGetMaxLength.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return (BOPropertyAttribute<bool>)true;
				}

				protected override int CoreGetMaxLength(IComponentContext context)
				{
					return 255;
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterialCostSource component)
				{
					return (BOPropertyValue<string>)GetDataBuffer(component).Revision;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Revision = value.Value;
				}
			}

			public sealed class FromDateProperty : BOSystemDatePropertyDescriptor<IMaterialCostSource>
			{
				private static readonly FromDateProperty sharedDescriptor = new FromDateProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static FromDateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private FromDateProperty()
					: base(PropertyIds.FromDate)
				{
				}

				/// <summary>
				/// FromDate is always required, which is why its setter stores value.Value directly
				/// rather than converting an empty value to null.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return (BOPropertyAttribute<bool>)true;
				}

				protected override TimeUnit CoreGetUnit(IComponentContext context)
				{
					return TimeUnit.Day;
				}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(IMaterialCostSource component)
				{
					return BOPropertyValue.ToPropertyValue<TimeFrame>(GetDataBuffer(component).FromDate);
				}

				/// <summary>
				/// Stores the new start date. On a quote whose ToDate is still null, the setter
				/// also sets ToDate to FromDate + 30. For example, setting FromDate to X on a new
				/// quote gives ToDate = X + 30. A later change of FromDate leaves ToDate alone
				/// because it is no longer null. Other cost source types never get a default end
				/// date.
				/// </summary>
				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<TimeFrame> value)
				{
					GetDataBuffer(component).FromDate = value.Value;

					if (component.Type == MaterialCostSourceType.Quote &&
						GetDataBuffer(component).ToDate == null)
					{
						GetDataBuffer(component).ToDate = value.Value + 30;
					}
				}
			}

			public sealed class ToDateProperty : BOSystemDatePropertyDescriptor<IMaterialCostSource>
			{
				private static readonly ToDateProperty sharedDescriptor = new ToDateProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static ToDateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ToDateProperty()
					: base(PropertyIds.ToDate)
				{
				}

				protected override TimeUnit CoreGetUnit(IComponentContext context)
				{
					return TimeUnit.Day;
				}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(IMaterialCostSource component)
				{
					return BOPropertyValue.ToPropertyValue<TimeFrame>(GetDataBuffer(component).ToDate);
				}

				/// <summary>
				/// ToNullable lets an empty value clear the end date, so ToDate is optional.
				/// </summary>
				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<TimeFrame> value)
				{
					GetDataBuffer(component).ToDate = BOPropertyValue.ToNullable(value);
				}
			}

			public sealed class VendorProperty : BOReferencePropertyDescriptor<IMaterialCostSource, Vendor>
			{
				private static readonly VendorProperty sharedDescriptor = new VendorProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static VendorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private VendorProperty()
					: base(PropertyIds.Vendor)
				{
				}

				protected override BOPropertyValue<Vendor> CoreGetValue(IMaterialCostSource component)
				{
					return (BOPropertyValue<Vendor>)GetDataBuffer(component).Vendor;
				}

				/// <summary>
				/// Clearing the vendor also resets LeadTime to 0. Assigning a vendor leaves the
				/// stored lead time unchanged.
				/// </summary>
				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<Vendor> value)
				{
					GetDataBuffer(component).Vendor = value.Value;

					if (value.IsEmpty)
					{
						GetDataBuffer(component).LeadTime = 0;
					}
				}
			}

			public sealed class MinBuyQtyProperty : BODecimalPropertyDescriptor<IMaterialCostSource>
			{
				private static readonly MinBuyQtyProperty sharedDescriptor = new MinBuyQtyProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static MinBuyQtyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private MinBuyQtyProperty()
					: base(PropertyIds.MinBuyQty)
				{
				}

				/// <summary>
				/// Decimal places follow the workspace's material quantity precision setting.
				/// </summary>
				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return context.Workspace.SystemSettings.MaterialQtyPrecision;
				}

				/// <summary>
				/// Allows 0 and above with no upper limit. The lower bound is included, so 0 is
				/// valid.
				/// </summary>
				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					return Range(0, null, RangeBounds.IncludeMin);
				}

				protected override BOPropertyValue<double> CoreGetValue(IMaterialCostSource component)
				{
					return BOPropertyValue.ToPropertyValue(GetDataBuffer(component).MinBuyQty);
				}

				/// <summary>
				/// An empty value is stored as null rather than 0.
				/// </summary>
				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<double> value)
				{
					GetDataBuffer(component).MinBuyQty = BOPropertyValue.ToNullable(value);
				}
			}

			public sealed class CommentsProperty : BOCommentsPropertyDescriptor<IMaterialCostSource>
			{
				private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static CommentsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CommentsProperty()
				{
				}

				protected override BOPropertyValue<string> CoreGetValue(IMaterialCostSource component)
				{
					return (BOPropertyValue<string>)GetDataBuffer(component).Comments;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Comments = value.Value;
				}
			}

			public sealed class EscalationBaseDateProperty : BOSystemDatePropertyDescriptor<IMaterialCostSource>
			{
				private static readonly EscalationBaseDateProperty sharedDescriptor = new EscalationBaseDateProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static EscalationBaseDateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EscalationBaseDateProperty()
					: base(PropertyIds.EscalationBaseDate)
				{
				}

				/// <summary>
				/// Unlike the day-based FromDate and ToDate, the escalation base date is kept in
				/// months.
				/// </summary>
				protected override TimeUnit CoreGetUnit(IComponentContext context)
				{
					return TimeUnit.Month;
				}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(IMaterialCostSource component)
				{
					return BOPropertyValue.ToPropertyValue<TimeFrame>(GetDataBuffer(component).EscalationBaseDate);
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<TimeFrame> value)
				{
					GetDataBuffer(component).EscalationBaseDate = BOPropertyValue.ToNullable(value);
				}
			}

			/// <summary>
			/// The stored rate may be null. In that case the actual value falls back to the parent
			/// material's rate.
			/// </summary>
			public sealed class EscalationRateProperty : BOReferencePropertyDescriptor<IMaterialCostSource, EscalationRateTableElement>
			{
				private static readonly EscalationRateProperty sharedDescriptor = new EscalationRateProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static EscalationRateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EscalationRateProperty()
					: base(PropertyIds.EscalationRate)
				{
				}

				/// <summary>
				/// Marks the attribute as dynamic, and the per-component overload decides its
				/// value. The property is undefined when the material library has no escalation
				/// rate table.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsUndefined(IMaterialCostSource component)
				{
					return component.ParentMaterialLibrary.EscalationRateTable == null;
				}

				/// <summary>
				/// Marked dynamic in the same way. The rate can't be edited when the parent
				/// material is a Make item.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(IMaterialCostSource component)
				{
					return component.Parent.MakeBuy == MakeBuy.Make;
				}

				protected override bool CoreSupportsActualValue()
				{
					return true;
				}

				/// <summary>
				/// Returns the cost source's own rate, or the parent material's rate when none is
				/// stored. For example, a null stored rate and a parent rate R give R.
				/// </summary>
				protected override BOPropertyValue<EscalationRateTableElement> CoreGetActualValue(IMaterialCostSource component)
				{
					return GetDataBuffer(component).EscalationRate ?? component.Parent.EscalationRate;
				}

				protected override BOPropertyValue<EscalationRateTableElement> CoreGetValue(IMaterialCostSource component)
				{
					return GetDataBuffer(component).EscalationRate;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<EscalationRateTableElement> value)
				{
					GetDataBuffer(component).EscalationRate = value.Value;
				}

				/// <summary>
				/// Runs the base checks first. A null value is accepted because it means "inherit
				/// from the material". A non-null value must be one of the elements of the parent
				/// library's escalation rate table.
				/// </summary>
				protected override void EnsureValidValue(IMaterialCostSource component, BOPropertyValue<EscalationRateTableElement> value)
				{
					base.EnsureValidValue(component, value);

					if (value.Value != null && !component.ParentMaterialLibrary.EscalationRateTable.Elements.Contains(value.Value))
					{
						throw new BOPropertyException(component, this, BOPropertyExceptionMessage.EscalationRateTableNonExistingElement);
					}
				}
			}

			public sealed class EnableDeEscalationProperty : BOBooleanPropertyDescriptor<IMaterialCostSource>
			{
				private static readonly EnableDeEscalationProperty sharedDescriptor = new EnableDeEscalationProperty();

				public static EnableDeEscalationProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EnableDeEscalationProperty()
					: base(PropertyIds.EnableDeEscalation)
				{
				}

				protected override BOPropertyValue<bool> CoreGetValue(IMaterialCostSource component)
				{
					return (BOPropertyValue<bool>)GetDataBuffer(component).EnableDeEscalation;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<bool> value)
				{
					GetDataBuffer(component).EnableDeEscalation = value.Value;
				}
			}

			public sealed class CurrencyProperty : BOMaterialCurrencyPropertyDescriptor<IMaterialCostSource>
			{
				private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

				[System.Diagnostics.DebuggerStepThrough]
				public static CurrencyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// Passes null to the base constructor, where the other descriptors pass a
				/// PropertyIds value.
				/// </summary>
				private CurrencyProperty()
					: base(null)
				{
				}

				protected override Currency GetValueCore(IMaterialCostSource component)
				{
					return GetDataBuffer(component).Currency;
				}

				protected override void CoreSetValue(IMaterialCostSource component, BOPropertyValue<Currency> value)
				{
					GetDataBuffer(component).Currency = value.Value;
				}
			}

			/// <summary>
			/// Custom field values are read and written through the CustomFields buffer that
			/// CoreGetValueBuffer returns for each component.
			/// </summary>
			public sealed class CustomFieldProperty : MaterialCostSourceFieldPropertyDescriptor<CustomFieldProperty, IMaterialCostSource>
			{
				private CustomFieldProperty(BOPropertyId id)
					: base(id)
				{
				}

				internal override CustomFieldCollectionBuffer CoreGetValueBuffer(IMaterialCostSource component)
				{
					return GetDataBuffer(component).CustomFields;
				}
			}
		}

		#endregion

		#region Rules Descriptor

		public abstract class Rules
		{
			/// <summary>
			/// One static array shared by all cost sources, and GetRules hands out this same
			/// instance. The rules require name and revision, a unique name and revision pair, a
			/// required start date, a valid FromDate to ToDate period and at least one cost detail.
			/// </summary>
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
				{
					new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
					new BORequiredPropertyRule(Properties.RevisionProperty.GetDescriptor()),
					new UniqueKeyRule(),
					new BORequiredPropertyRule(Properties.FromDateProperty.GetDescriptor()),
					new BOPeriodRule(Properties.FromDateProperty.GetDescriptor(), Properties.ToDateProperty.GetDescriptor()),
					new CostDetailsRequiredRule(),
				};

			internal Rules()
			{
			}

			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}

			public sealed class UniqueKeyRule : BOUniqueKeyRule
			{
				/// <summary>
				/// Holds the shared name and revision descriptors so that validation and error
				/// reporting read the same properties.
				/// </summary>
				private IBOTextPropertyDescriptor nameProperty = Properties.NameProperty.GetDescriptor();
				private IBOTextPropertyDescriptor revisionProperty = Properties.RevisionProperty.GetDescriptor();

				/// <summary>
				/// Name and revision are compared with every other cost source of the material, ignoring case.
				/// </summary>
				internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
				{
					// Compares the component with every other item in its parent collection,
					// skipping itself by reference. It fails on the first item whose name and
					// revision both match ignoring case. For example, "Steel"/"A" clashes with
					// "STEEL"/"a". Two items with null names and equal revisions also clash,
					// because string.Equals treats two nulls as equal.
					foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
					{
						if (!ReferenceEquals(other, component) && string.Equals(nameProperty.GetValue(other), nameProperty.GetValue(component), StringComparison.OrdinalIgnoreCase)
						&& string.Equals(revisionProperty.GetValue(other), revisionProperty.GetValue(component), StringComparison.OrdinalIgnoreCase))
						{
							SetErrorInfo(component, ref errorInfo);
							return false;
						}
					}
					return true;
				}

				internal UniqueKeyRule()
				{
				}

				/// <summary>
				/// The rule is re-evaluated only when the name or the revision changes.
				/// </summary>
				protected override bool CoreIsDependentOf(BOPropertyId propertyId)
				{
					return propertyId.IsAnyOf(
						nameProperty.Id,
						revisionProperty.Id);
				}

				/// <summary>
				/// Flags both key properties as invalid together, each with its description and
				/// current value, because neither one alone causes the duplicate.
				/// </summary>
				internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
				{
					errorInfo.InvalidProperties.Add(
						nameProperty.Id,
						nameProperty.GetDescription(component),
						nameProperty.GetGenericValue(component), null, null);

					errorInfo.InvalidProperties.Add(
						revisionProperty.Id,
						revisionProperty.GetDescription(component),
						revisionProperty.GetGenericValue(component), null, null);

					errorInfo.Message = errorMessage;
				}
			}

			public sealed class CostDetailsRequiredRule : BOValidationRule
			{
				internal CostDetailsRequiredRule()
				{
				}

				/// <summary>
				/// Depends only on the CostDetails collection, so adding or removing details
				/// triggers it.
				/// </summary>
				protected override bool CoreIsDependentOf(BOPropertyId propertyId)
				{
					return propertyId.IsAnyOf((BOPropertyId)PropertyIds.CostDetails);
				}

				/// <summary>
				/// Passes when CoreCount is greater than zero. With no details it sets the message,
				/// flags the CostDetails property and fails.
				/// </summary>
				internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
				{
					if (((IMaterialCostSource)component).CostDetails.CoreCount > 0)
					{
						return true;
					}

					errorInfo.Message = BOExceptionMessage.MaterialCostSource_DetailsRequired;
					errorInfo.InvalidProperties.Add(PropertyIds.CostDetails, BOPropertyDescription.CostSource);
					return false;
				}
			}
		}

		#endregion

		#endregion
	}
}
