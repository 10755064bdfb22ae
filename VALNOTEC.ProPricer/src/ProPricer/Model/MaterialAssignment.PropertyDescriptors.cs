/*
 * Exposes each editable field of a material assignment as a shared, stateless descriptor
 * singleton, and adds the validation rules that check assignments before they are accepted. Each
 * descriptor reads and writes the assignment's private dataBuffer, or calls an entity method such
 * as SetTask or SetMaterialInfo. Read-only and undefined states are worked out per assignment from
 * its buffer and its place in the tree. A linked material object takes precedence over the
 * free-text material fields, which only apply when no material is linked. The rules cover three
 * checks: a material or material name must be present, names and materials must be unique, and
 * monthly spread amounts must add up to a total quantity chosen by input mode.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class MaterialAssignment : BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject,
		IBaseMaterial, IResourceAssignmentInfoContainer, IResourceAssignmentSource, IFlexShiftTarget
	{
		#region Property Descriptors

		#region TaskProperty

		/// <summary>
		/// Reference descriptor for the task an assignment belongs to. Whether it is editable
		/// depends on the assignment's position, not on the context alone.
		/// </summary>
		public sealed class TaskProperty : BOReferencePropertyDescriptor<MaterialAssignment, Task>
		{
			/// <summary>
			/// Hides the base GetDescriptor so callers get the typed singleton. Because the
			/// constructor is private, this is the only way to reach an instance.
			/// </summary>
			public new static TaskProperty GetDescriptor() => sharedDescriptor;

			private TaskProperty() : base(PropertyIds.Task)
			{ }

			/// <summary>
			/// The context-level answer is wrapped as Dynamic. The per-component overload below
			/// then decides for an actual assignment.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			/// <summary>
			/// Editable only on a root assignment or a product material. A nested assignment that
			/// is not a product material gets read-only, so its task cannot be changed on its own.
			/// </summary>
			protected override bool CoreIsReadOnly(MaterialAssignment component) => !(component.IsRoot() || (component.IsProductMaterial()));

			protected override BOPropertyValue<Task> CoreGetValue(MaterialAssignment component) => (BOPropertyValue<Task>)component.dataBuffer.Task;

			/// <summary>
			/// Unlike Name or Description, the write goes through the entity's SetTask instead of
			/// storing into the buffer directly.
			/// </summary>
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<Task> value) => component.SetTask(value.Value);

			private static readonly TaskProperty sharedDescriptor = new TaskProperty();
		}

		#endregion TaskProperty

		#region NameProperty

		/// <summary>
		/// Plain pass-through between the property and the buffer's Name, which is the key
		/// UniqueNameRule checks per task.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static NameProperty GetDescriptor() => sharedDescriptor;

			/// <summary>
			/// Uses the parameterless base constructor, unlike the other descriptors here, which
			/// pass a PropertyIds entry.
			/// </summary>
			private NameProperty()
			{ }

			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Name;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) => component.dataBuffer.Name = value.Value;

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		#endregion NameProperty

		#region DescriptionProperty

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static DescriptionProperty GetDescriptor() => sharedDescriptor;

			private DescriptionProperty()
			{ }

			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Description;

			protected override void CoreSetValue(MaterialAssignment component
													, BOPropertyValue<string> value) => component.dataBuffer.Description = value.Value;

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
		}

		#endregion DescriptionProperty

		#region MaterialProperty

		/// <summary>
		/// Required reference to a material object. Its value and validity are tied to the
		/// free-text MaterialName.
		/// </summary>
		public sealed class MaterialProperty : BOReferencePropertyDescriptor<MaterialAssignment, IMaterial>
		{
			[DebuggerStepThrough]
			public new static MaterialProperty GetDescriptor() => sharedDescriptor;

			private MaterialProperty() : base(PropertyIds.Material)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

			/// <summary>
			/// The value reads as Missing only when both the linked material and the free-text name
			/// are empty. For example, Material null with MaterialName "Bolt" returns a value
			/// wrapping null, not Missing, so the requirement counts as met. This is the same
			/// condition RequiredMaterialRule tests.
			/// </summary>
			protected override BOPropertyValue<IMaterial> CoreGetValue(MaterialAssignment component)
			{
				if ((component.dataBuffer.Material == null) && String.IsNullOrEmpty(component.dataBuffer.MaterialName))
					return Missing.Value;

				return BOPropertyValue.ToPropertyValue<IMaterial>(component.dataBuffer.Material);
			}

			protected override void EnsureValidValue(MaterialAssignment component, BOPropertyValue<IMaterial> value)
			{
				// A missing value skips every check, including the base ones, and leaves the
				// required check to other code.
				if (value.IsMissing)
					return;

				base.EnsureValidValue(component, value);

				// Only a product root carries extra constraints. Its material must be an assembly,
				// and that assembly must come from the library owned by the same product as the
				// assignment's parent product.
				if (component.IsProductRoot())
				{
					IMaterial material = value.Value;
					MaterialType materialType = material.Type;

					if (materialType != MaterialType.Assembly)
						throw BOPropertyExceptions.InvalidValue(component, this, material, BOPropertyExceptionMessage.MaterialMustBeAssembly);

					Product product = component.ParentProduct.Product;

					// Compares by the product reference. An assembly with the same name from
					// another product's library still fails.
					if (material.ParentMaterialLibrary.ParentProduct != product)
						throw BOPropertyExceptions.InvalidValue(component, this, material, ExceptionMessage.Format(AssertionMessage.AssemblyNotFromProductAssemblies, product.Name));
				}
			}

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<IMaterial> value)
			{
				// A null material skips both checks below, so clearing the link is always accepted
				// here.
				IMaterial material = value.Value;

				if (material != null)
				{
					MaterialAssignment parent = component.ParentMaterial;

					// Compares by reference with the parent assignment's linked material, so an
					// assignment cannot hold the same material object as its direct parent.
					if ((parent != null) && (Object.ReferenceEquals(parent.dataBuffer.Material, material)))
						throw BOPropertyExceptions.InvalidValue(component, this, material, BOPropertyExceptionMessage.SameMaterialAsParent);

					Currency materialCurrency = material.Currency;

					// A material without a currency passes. A material with a currency is accepted
					// only if the parent proposal supports that currency.
					if ((materialCurrency != null) && (!component.ParentProposal.Supports(materialCurrency)))
						throw new BOException(component, BOPropertyExceptionMessage.Material_RateCurrencyNotValidForProposal);
				}

				// Passes null for the name, the mirror of MaterialNameProperty's setter, which
				// passes a null material with the new name.
				component.SetMaterialInfo(material, null);
			}

			private static readonly MaterialProperty sharedDescriptor = new MaterialProperty();
		}

		#endregion MaterialProperty

		#region MaterialNameProperty

		/// <summary>
		/// Free-text material name, used when no material object is linked.
		/// </summary>
		public sealed class MaterialNameProperty : BONamePropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static MaterialNameProperty GetDescriptor() => sharedDescriptor;

			private MaterialNameProperty() : base(PropertyIds.MaterialName)
			{ }

			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				=> BOPropertyDescription.MaterialName.Value;

			/// <summary>
			/// The base descriptor enforces at most 255 characters.
			/// </summary>
			protected override int CoreGetMaxLength(IComponentContext context) => 255;

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			/// <summary>
			/// Editable only when the assignment supports proposal-specific entry. Otherwise the
			/// name can only come from a linked material.
			/// </summary>
			protected override bool CoreIsReadOnly(MaterialAssignment component) => !component.SupportsProposalSpecific();

			/// <summary>
			/// A linked material's own name wins. The buffer's MaterialName is shown only while
			/// Material is null.
			/// </summary>
			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component)
				=> (component.dataBuffer.Material != null) ? component.dataBuffer.Material.Name : component.dataBuffer.MaterialName;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) => component.SetMaterialInfo(null, value.Value);

			private static readonly MaterialNameProperty sharedDescriptor = new MaterialNameProperty();
		}

		#endregion MaterialNameProperty

		#region MaterialDescriptionProperty

		/// <summary>
		/// Material description that follows the linked material when there is one and is typed in
		/// otherwise.
		/// </summary>
		public sealed class MaterialDescriptionProperty : BODescriptionPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static MaterialDescriptionProperty GetDescriptor() => sharedDescriptor;

			private MaterialDescriptionProperty() : base(PropertyIds.MaterialDescription)
			{ }

			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				=> BOPropertyDescription.MaterialDescription.Value;

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			/// <summary>
			/// Undefined only for assignments whose buffered material type is Undefined.
			/// </summary>
			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.dataBuffer.Type == MaterialType.Undefined);

			/// <summary>
			/// Unlike the other dynamic answers in this file, the context-level default here is
			/// true. The per-component overload makes it read-only exactly when a material is
			/// linked.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			protected override bool CoreIsReadOnly(MaterialAssignment component) => component.dataBuffer.Material != null;

			/// <summary>
			/// With a linked material, the getter shows that material's description and ignores
			/// anything stored in the buffer's MaterialDescription.
			/// </summary>
			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Material == null ?
										component.dataBuffer.MaterialDescription : component.dataBuffer.Material.Description;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) => component.dataBuffer.MaterialDescription = value.Value;

			private static readonly MaterialDescriptionProperty sharedDescriptor = new MaterialDescriptionProperty();
		}

		#endregion MaterialDescriptionProperty

		#region CustomFieldProperty

		/// <summary>
		/// Unlike the other descriptors, this one has no shared instance of its own and takes its
		/// id as a constructor argument. Its only job is to tell the base which buffer holds the
		/// assignment's custom field values.
		/// </summary>
		public sealed class CustomFieldProperty : MaterialFieldPropertyDescriptor<CustomFieldProperty, MaterialAssignment>
		{
			private CustomFieldProperty(BOPropertyId id) : base(id)
			{ }

			internal override CustomFieldCollectionBuffer CoreGetValueBuffer(MaterialAssignment component) => component.dataBuffer.CustomFields;
		}

		#endregion CustomFieldProperty

		#region PartNumberProperty

		/// <summary>
		/// Part number, meaningful only for assignments of type Part. It mirrors the linked part
		/// when present and is stored in the buffer otherwise.
		/// </summary>
		public sealed class PartNumberProperty : BOPlainTextPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static PartNumberProperty GetDescriptor() => sharedDescriptor;

			private PartNumberProperty() : base(PropertyIds.PartNumber)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			/// <summary>
			/// Undefined for every buffered type except Part, for example an Assembly.
			/// </summary>
			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.dataBuffer.Type != MaterialType.Part);

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			/// <summary>
			/// Read-only whenever a material is linked, because the value then comes from that
			/// material.
			/// </summary>
			protected override bool CoreIsReadOnly(MaterialAssignment component) => (component.dataBuffer.Material != null);

			protected override int CoreGetMaxLength(IComponentContext context) => 255;

			/// <summary>
			/// With a linked material, the getter casts it to Part. It relies on a linked material
			/// being a Part whenever this is read, because any other type makes the cast throw.
			/// </summary>
			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Material == null ?
										component.dataBuffer.PartNumber : ((Part)component.dataBuffer.Material).PartNumber;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) => component.dataBuffer.PartNumber = value.Value;

			private static readonly PartNumberProperty sharedDescriptor = new PartNumberProperty();
		}

		#endregion PartNumberProperty

		#region UnitOfMeasureProperty

		/// <summary>
		/// Unit of measure, following the same Part-only and linked-or-typed pattern as the part
		/// number, but limited to 10 characters.
		/// </summary>
		public sealed class UnitOfMeasureProperty : BOPlainTextPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static UnitOfMeasureProperty GetDescriptor() => sharedDescriptor;

			private UnitOfMeasureProperty() : base(PropertyIds.UnitOfMeasure)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.dataBuffer.Type != MaterialType.Part);

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			protected override bool CoreIsReadOnly(MaterialAssignment component) => (component.dataBuffer.Material != null);

			protected override int CoreGetMaxLength(IComponentContext context) => 10;

			/// <summary>
			/// As with the part number, a linked material must be a Part for this cast to succeed.
			/// </summary>
			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignment component) => (component.dataBuffer.Material == null) ?
									component.dataBuffer.UnitOfMeasure : ((Part)component.dataBuffer.Material).UnitOfMeasure;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<string> value) => component.dataBuffer.UnitOfMeasure = value.Value;

			private static readonly UnitOfMeasureProperty sharedDescriptor = new UnitOfMeasureProperty();
		}

		#endregion UnitOfMeasureProperty

		#region OverrideProperty

		/// <summary>
		/// Override flag, defined only for assemblies. It decides whether the assignment keeps its
		/// own cost data.
		/// </summary>
		public sealed class OverrideProperty : BOBooleanPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static OverrideProperty GetDescriptor() => sharedDescriptor;

			private OverrideProperty() : base(PropertyIds.Override)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.dataBuffer.Type != MaterialType.Assembly);

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Override;

			/// <summary>
			/// The order matters here. Turning the flag on first initializes the base unit cost,
			/// before the flag is stored. Turning it off stores false, then drops the currency,
			/// resets the factors, and clears both the cost info and the cost rule info.
			/// </summary>
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<bool> value)
			{
				if (value.Value)
					component.InitializeBaseUnitCost();

				component.dataBuffer.Override = value.Value;

				if (!value.Value)
				{
					component.dataBuffer.Currency = null;
					component.ResetFactors();
					component.ClearCostInfo(true, false);
					component.ClearCostRuleInfo(true, false);
				}
			}

			private static readonly OverrideProperty sharedDescriptor = new OverrideProperty();
		}

		#endregion OverrideProperty

		#region LinkTaskProperty

		/// <summary>
		/// Master link flag. Setting it sets the spread and FY-factor links to the same value.
		/// </summary>
		public sealed class LinkTaskProperty : BOBooleanPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static LinkTaskProperty GetDescriptor() => sharedDescriptor;

			private LinkTaskProperty() : base(PropertyIds.LinkTask)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			/// <summary>
			/// Undefined on a root assignment, which has no parent task to link to.
			/// </summary>
			protected override bool CoreIsUndefined(MaterialAssignment component) => component.IsRoot();

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignment component) => component.LinkTaskCore;

			/// <summary>
			/// All three link values are written before any change notification is raised, so each
			/// handler already sees the other two links updated.
			/// </summary>
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<bool> value)
			{
				component.LinkTaskCore = value.Value;
				component.LinkSpreadCore = value.Value;
				component.LinkFYFactorsCore = value.Value;

				component.OnLinkTaskPropertyChanged();
				component.OnLinkSpreadPropertyChanged();
				component.OnLinkFYFactorsPropertyChanged();
			}

			private static readonly LinkTaskProperty sharedDescriptor = new LinkTaskProperty();
		}

		#endregion LinkTaskProperty

		#region LinkSpreadProperty

		public sealed class LinkSpreadProperty : BOBooleanPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static LinkSpreadProperty GetDescriptor() => sharedDescriptor;

			private LinkSpreadProperty() : base(PropertyIds.LinkSpread)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			/// <summary>
			/// Undefined on a root assignment, one without a task, or one whose task link is off.
			/// For example, LinkTask false makes this undefined even if LinkSpreadCore is still
			/// true.
			/// </summary>
			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.IsRoot() || (!component.HasTask()) || (!component.LinkTaskCore));

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignment component) => component.LinkSpreadCore;

			/// <summary>
			/// Sets only its own link and raises only its own notification. It does not touch
			/// LinkTask.
			/// </summary>
			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<bool> value)
			{
				component.LinkSpreadCore = value.Value;
				component.OnLinkSpreadPropertyChanged();
			}

			private static readonly LinkSpreadProperty sharedDescriptor = new LinkSpreadProperty();
		}

		#endregion LinkSpreadProperty

		#region LinkFYFactorsProperty

		public sealed class LinkFYFactorsProperty : BOBooleanPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static LinkFYFactorsProperty GetDescriptor() => sharedDescriptor;

			private LinkFYFactorsProperty() : base(PropertyIds.LinkFYFactor)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

			/// <summary>
			/// Uses the same undefined conditions as LinkSpreadProperty, because both depend on the
			/// task link being on.
			/// </summary>
			protected override bool CoreIsUndefined(MaterialAssignment component) => (component.IsRoot() || (!component.HasTask()) || (!component.LinkTaskCore));

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignment component) => component.LinkFYFactorsCore;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<bool> value)
			{
				component.LinkFYFactorsCore = value.Value;
				component.OnLinkFYFactorsPropertyChanged();
			}

			private static readonly LinkFYFactorsProperty sharedDescriptor = new LinkFYFactorsProperty();
		}

		#endregion LinkFYFactorsProperty

		#region ProtectedProperty

		/// <summary>
		/// Plain pass-through of the buffer's Protected flag, with no other effects.
		/// </summary>
		public sealed class ProtectedProperty : BOBooleanPropertyDescriptor<MaterialAssignment>
		{
			[DebuggerStepThrough]
			public new static ProtectedProperty GetDescriptor() => sharedDescriptor;

			private ProtectedProperty() : base(PropertyIds.Protected)
			{ }

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignment component) => component.dataBuffer.Protected;

			protected override void CoreSetValue(MaterialAssignment component, BOPropertyValue<bool> value) => component.dataBuffer.Protected = value.Value;

			private static readonly ProtectedProperty sharedDescriptor = new ProtectedProperty();
		}

		#endregion ProtectedProperty

		#endregion Property Descriptors

		private sealed partial class RequiredMaterialRule : BOValidationRule
        {
			/// <summary>
			/// Passes when either a linked material or a non-empty material name is present.
			/// Otherwise it flags both the Material and MaterialName properties, because either one
			/// would satisfy the rule.
			/// </summary>
			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				MaterialAssignment materialAssignment = (MaterialAssignment)component;

				if ((materialAssignment.dataBuffer.Material != null) || (!String.IsNullOrEmpty(materialAssignment.dataBuffer.MaterialName)))
					return true;

				errorInfo.InvalidProperties.Add(PropertyIds.Material, MaterialProperty.GetDescriptor().GetDescription(materialAssignment));
				errorInfo.InvalidProperties.Add(PropertyIds.MaterialName, MaterialNameProperty.GetDescriptor().GetDescription(materialAssignment));
				errorInfo.Message = ExceptionMessage.Format(BOPropertyExceptionMessage.ValueRequired);

				return false;
			}
		}

		/// <summary>
		/// Name uniqueness is scoped by task. The same name may repeat under different tasks.
		/// </summary>
		private sealed class UniqueNameRule : BOUniqueKeyRule
		{
			/// <summary>
			/// Looks the name up among all material assignments of the proposal and fails on one
			/// with the same task.
			/// </summary>
			internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				MaterialAssignment materialAssignment = (MaterialAssignment)component;
				var manager = materialAssignment.parentCollection.Manager;
				// Indexes are refreshed before the lookup, so names changed since the last refresh
				// are found.
				manager.UpdateIndexes();
				foreach (MaterialAssignment item in manager.FindAll(materialAssignment.dataBuffer.Name))
				{
					// A match counts only if it is another instance with the same Task reference,
					// and two null tasks also match. For example, two assignments named "Bolt"
					// under tasks A and B pass, while both under A fail.
					if (!ReferenceEquals(item, materialAssignment) && ReferenceEquals(item.dataBuffer.Task, materialAssignment.dataBuffer.Task))
					{
						SetErrorInfo(component, ref errorInfo);
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Reports both key parts, Task and Name, with their current values, so either one can
			/// be changed to resolve the conflict.
			/// </summary>
			internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
			{
				errorInfo.Message = errorMessage;
				MaterialAssignment materialAssignment = (MaterialAssignment)component;

				errorInfo.InvalidProperties.Add(PropertyIds.Task, BOPropertyDescription.Task, materialAssignment.Task);
				errorInfo.InvalidProperties.Add(PropertyIds.Name, BOPropertyDescription.Id, materialAssignment.Name);
			}

			/// <summary>
			/// Re-runs when either the name or the task changes, since both make up the key.
			/// </summary>
			protected override bool CoreIsDependentOf(Model.General.BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Name, PropertyIds.Task);
			}
		}

		/// <summary>
		/// Material uniqueness among assignments of the same collection. Any other instance linked
		/// to the same material fails.
		/// </summary>
		private sealed class UniqueMaterialRule : BOUniqueKeyRule
		{
			/// <summary>
			/// Looks the material up among the sibling assignments. An assignment entered by name
			/// only has no material to repeat.
			/// </summary>
			internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				MaterialAssignment materialAssignment = (MaterialAssignment)component;
				IMaterial material = materialAssignment.dataBuffer.Material;
				if (material == null)
					return true;
				MaterialAssignmentCollection collection = materialAssignment.parentCollection;
				// Only this collection's indexes are refreshed before materialIndex is searched,
				// so the search covers just the siblings.
				materialAssignment.EditManager.UpdateIndexes(collection);
				foreach (MaterialAssignment item in collection.materialIndex.FindAll(material))
				{
					if (!ReferenceEquals(item, materialAssignment))
					{
						SetErrorInfo(component, ref errorInfo);
						return false;
					}
				}
				return true;
			}

			internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
			{
				errorInfo.Message = errorMessage;
				errorInfo.InvalidProperties.Add(PropertyIds.Material, BOPropertyDescription.Material, ((MaterialAssignment)component).Material);
			}

			/// <summary>
			/// Re-runs only when the linked material changes. Editing MaterialName does not trigger
			/// it.
			/// </summary>
			protected override bool CoreIsDependentOf(Model.General.BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Material);
			}
		}

		/// <summary>
		/// Checks that an assignment's monthly spread adds up to its total quantity.
		/// </summary>
		private sealed class DiscreteSpreadTotalAmountRule : BODiscreteSpreadTotalAmountRule
		{
			/// <summary>
			/// Typed view of the rule's component field, which is cast on each access.
			/// </summary>
			private MaterialAssignment Component => (MaterialAssignment)component;

			protected override bool CoreIsDependentOf(Model.General.BOPropertyId propertyId)
			{
				// Besides the base dependencies, changes to delivery ship, inventory or
				// destructive evaluation quantities or the manufacturing yield factor re-trigger
				// the check, since these feed the totals.
				return (base.CoreIsDependentOf(propertyId)) ||
					   (propertyId.IsAnyOf(PropertyIds.DeliveryShipQty, PropertyIds.InventoryQty, PropertyIds.MfgYieldFactor, PropertyIds.DestructiveEvalQty));
			}

			/// <summary>
			/// Without a task the rule never runs. A child assignment is checked only while its
			/// parent material is not being edited. A root assignment is checked only in Direct
			/// input mode.
			/// </summary>
			protected override bool IsActive()
			{
				MaterialAssignment component = this.Component;

				if (!component.HasTask())
					return false;

				MaterialAssignment parentMaterial = component.ParentMaterial;

				if (parentMaterial != null)
					return (!parentMaterial.IsEditing());

				return (component.dataBuffer.InputMode == MaterialAssignmentInputMode.Direct);
			}

			/// <summary>
			/// Direct mode compares against the total ship quantity, and every other mode against
			/// the total manufacturing start quantity.
			/// </summary>
			protected override double GetTotalAmount()
			{
				MaterialAssignment component = this.Component;

				return (component.dataBuffer.InputMode == MaterialAssignmentInputMode.Direct) ? component.dataBuffer.TotalShipQty : component.dataBuffer.TotalMfgStartQty;
			}

			/// <summary>
			/// Points the failure at the Amount property rather than at the quantity fields the
			/// total came from.
			/// </summary>
			internal override void SetErrorInfo(ref BOValidationRuleError errorInfo)
			{
				errorInfo.InvalidProperties.Add(PropertyIds.Amount, BOPropertyDescription.Amount);
				errorInfo.Message = BOPropertyExceptionMessage.SumOfMonthsMustEqualTotalQuantity;
			}
		}
	}
}
