/*
 * An assembly element places one material inside a parent assembly and records a required quantity
 * plus three quantities that can be overridden. UpdateContent and PushContent copy values between
 * the stored AssemblyElementData and the in-memory data buffer. The public properties read and
 * write through shared descriptor singletons, which apply the range, precision, required and
 * reference checks. For InventoryQty, MfgYieldFactor and DestructiveEvalQty, the buffer holds a
 * nullable override, and when it is empty the material's own value is returned. Validation
 * requires a material and rejects a second element with the same material in the parent
 * collection, which is found through the collection's material index.
 */
using System;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BMCollectionIsLockable(true)]
	[BMObjectIsLockable(true)]
	public sealed class AssemblyElement :
		BusinessEntity<Assembly, AssemblyElementCollection, AssemblyElement, AssemblyElementData, AssemblyElementDataBuffer, BOEditContext<AssemblyElementDataBuffer>>.BMObject, 
		IMaterialLibraryComponent, ICopyProcessor<AssemblyElement, CopyOptions>
	{
		#region Values

		/// <summary>
		/// Shared by every instance and returned by GetValidationRules. The unique-key rule is
		/// evaluated by ValidateUniqueKeyRule below.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(MaterialProperty.GetDescriptor()),
			new General.Rules.BOUniqueKeyRule<IMaterial>(MaterialProperty.GetDescriptor())
		};

		/// <summary>
		/// Handle for this element's entry in a BOKeyIndex keyed by material.
		/// </summary>
		internal BOKeyIndex<IMaterial, AssemblyElement>.Handle materialIndexHandle;

		#endregion Values



		#region Constructors

		private AssemblyElement()
		{
		}

		#endregion Constructors



		#region Properties

		/// <summary>
		/// Delegates to the parent assembly, so it needs Parent to be set.
		/// </summary>
		public MaterialLibrary ParentMaterialLibrary => Parent.ParentMaterialLibrary;

		private Material ParentEntity => throw new InvalidOperationException();

		#endregion Properties



		#region Provider Implementation

		/// <summary>
		/// Looks up every element in the parent collection that has this element's buffered
		/// material, and fails on the first match that is not this element. For example, if two
		/// elements both reference material M, each finds the other and both report the error. If
		/// the lookup finds nothing or only this element, the rule passes.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(General.Rules.BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// The indexes are refreshed first, so a material changed since the last index update
			// is found under its new key.
			EditManager.UpdateIndexes(parentCollection);

			foreach (AssemblyElement occurrence in parentCollection.materialIndex.FindAll(dataBuffer.Material))
			{
				if (occurrence != this)
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}
			}

			return true;
		}

		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();
			// Re-registers this element in the parent collection's material index under its
			// current material, after the base update.
			parentCollection.materialIndex.Update(this);
		}

		protected override string GetComponentTitle()
		{
			return Material.GetNameOrDefault();
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// New elements start with quantity 1. The three overridable quantities stay unset, so
			// they show the material's values.
			dataBuffer.Quantity = 1;
		}

		protected override void UpdateContent(AssemblyElementData source)
		{
			// The stored id is turned back into a material object through the library's material
			// lookup.
			dataBuffer.Material = LibraryEntityManager.MaterialLibrary.Material.Resolve(source.MaterialId);
			dataBuffer.Quantity = source.Quantity;
			dataBuffer.InventoryQty = source.InventoryQty;
			dataBuffer.MfgYieldFactor = source.MfgYieldFactor;
			dataBuffer.DestructiveEvalQty = source.DestructiveEvalQty;
		}

		protected override void PushContent(AssemblyElementData target)
		{
			// Reads Material.Id, so a material must already be set when this runs. The required
			// rule enforces that during validation.
			target.MaterialId = dataBuffer.Material.Id;
			target.Quantity = dataBuffer.Quantity;
			target.InventoryQty = dataBuffer.InventoryQty;
			target.MfgYieldFactor = dataBuffer.MfgYieldFactor;
			target.DestructiveEvalQty = dataBuffer.DestructiveEvalQty;
		}

		/// <summary>
		/// Compares field by field, with Material compared by reference. Nullable overrides count
		/// as equal only when both are unset or both hold the same value.
		/// </summary>
		private static bool MasterDataEquals(AssemblyElementDataBuffer x, AssemblyElementDataBuffer y) =>
			x.Material == y.Material
			&& x.Quantity == y.Quantity
			&& x.InventoryQty == y.InventoryQty
			&& x.MfgYieldFactor == y.MfgYieldFactor
			&& x.DestructiveEvalQty == y.DestructiveEvalQty;

		protected override void UpdateModificationFlags()
		{
			// Sets the Master flag whenever any field differs from the buffer captured when
			// editing started. Restoring every value clears the flag again.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected override BOValidationRule[] GetValidationRules() => rules;

		#endregion Provider Implementation

		#region Members

		/// <summary>
		/// Each accessor goes through its descriptor, so setting a value goes through that
		/// descriptor's CoreSetValue and its validity checks rather than writing the buffer
		/// directly.
		/// </summary>
		public IMaterial Material { get => MaterialProperty.GetDescriptor().GetValue(this); set => MaterialProperty.GetDescriptor().SetValue(this, value); }
		public double Quantity { get => QuantityProperty.GetDescriptor().GetValue(this); set => QuantityProperty.GetDescriptor().SetValue(this, value); }
		public double InventoryQty { get => InventoryQtyProperty.GetDescriptor().GetValue(this); set => InventoryQtyProperty.GetDescriptor().SetValue(this, value); }
		public double MfgYieldFactor { get => MfgYieldFactorProperty.GetDescriptor().GetValue(this); set => MfgYieldFactorProperty.GetDescriptor().SetValue(this, value); }
		public double DestructiveEvalQty { get => DestructiveEvalQtyProperty.GetDescriptor().GetValue(this); set => DestructiveEvalQtyProperty.GetDescriptor().SetValue(this, value); }

		public void CopyTo(AssemblyElement target) => this.DoCopyTo(target, CopyOptions.Default);
		public void CopyTo(AssemblyElement target, CopyOptions options) => this.DoCopyTo(target, options);

		/// <summary>
		/// Copies only when options.Content is set. The checks run before ImportContent, so a copy
		/// that fails them leaves the target untouched. Afterwards, a registered
		/// Product.CopyProcessor service, if there is one, is told about the copy.
		/// </summary>
		void ICopyProcessor<AssemblyElement, CopyOptions>.CopyTo(AssemblyElement target, CopyOptions options)
		{
			// Currently only content is included in a copy operation for assembly elements.
			if (!options.Content)
				return;

			EnsureCanOverwrite(target);

			target.ImportContent(ExportContent());

			var copyProcessor = EditClient.Current.GetService<Product.CopyProcessor>();
			if (copyProcessor != null)
				copyProcessor.OnCopy(this, target);
		}

		/// <summary>
		/// The target must share this element's component context. If the copied material is an
		/// assembly, it may not be the target's parent assembly, and it may not be an assembly that
		/// IsUsing that parent. For example, copying an element that references assembly A into
		/// assembly A itself throws SelfReference_Assembly.
		/// </summary>
		private void EnsureCanOverwrite(AssemblyElement target)
		{
			this.EnsureSameComponentContext(target);

			IMaterial material = dataBuffer.Material;
			if (material.Type == MaterialType.Assembly)
			{
				var assembly = (Assembly)material;
				if (assembly == target.Parent)
					throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_Assembly);

				if (assembly.IsUsing(target.Parent))
					throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_Assembly);
			}
		}

		#endregion Members



		#region Debugger

		protected override string CoreDebugDisplay()
		{
			IMaterial material = Material;
			// Produces text such as the material type and quoted name, or "Material: (None)",
			// followed by the state text.
			return (material == null ? "Material: (None)" : material.Type + ": \"" + material.Name + "\"") + " " + DebugDisplay_State();
		}

		#endregion Debugger

		#region Nested Classes

		#region Descriptor

		/// <summary>
		/// Maps each property id of this class to its singleton descriptor, and passes any other id
		/// to the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Material)
					return MaterialProperty.GetDescriptor();

				if (propertyId == PropertyIds.Quantity)
					return QuantityProperty.GetDescriptor();

				if (propertyId == PropertyIds.InventoryQty)
					return InventoryQtyProperty.GetDescriptor();

				if (propertyId == PropertyIds.MfgYieldFactor)
					return MfgYieldFactorProperty.GetDescriptor();

				if (propertyId == PropertyIds.DestructiveEvalQty)
					return DestructiveEvalQtyProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion Descriptor

		#region MaterialProperty Class (sealed)

		public sealed class MaterialProperty : BOReferencePropertyDescriptor<AssemblyElement, IMaterial>
		{
			/// <summary>
			/// One shared instance per property. The private constructor prevents any others.
			/// </summary>
			private static readonly MaterialProperty sharedDescriptor = new MaterialProperty();

			[System.Diagnostics.DebuggerStepThrough]
			public static MaterialProperty GetDescriptor() => sharedDescriptor;
			private MaterialProperty() : base(PropertyIds.Material) { }



			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;
			/// <summary>
			/// A missing value skips these checks, because the required rule reports it separately.
			/// For assemblies, this repeats the self-reference and circular-reference checks from
			/// EnsureCanOverwrite, but measured against component.Parent, and reports them as
			/// invalid-value errors.
			/// </summary>
			protected override void EnsureValidValue(AssemblyElement component, BOPropertyValue<IMaterial> value)
			{
				if (value.IsMissing)
					return;

				base.EnsureValidValue(component, value);

				IMaterial material = value.Value;
				if (material.Type == MaterialType.Assembly)
				{
					var assembly = (Assembly)material;
					if (assembly == component.Parent)
						throw BOPropertyExceptions.InvalidValue(component, this, assembly, CoreGetMessage_SelfReference());

					if (assembly.IsUsing(component.Parent))
						throw BOPropertyExceptions.InvalidValue(component, this, assembly, BOPropertyExceptionMessage.CircularReference_Assembly);
				}
			}

			protected override TextEntry CoreGetMessage_SelfReference() => BOPropertyExceptionMessage.SelfReference_Assembly;



			/// <summary>
			/// Material is stored directly in the buffer and has no fallback.
			/// </summary>
			protected override BOPropertyValue<IMaterial> CoreGetValue(AssemblyElement component) => BOPropertyValue.ToPropertyValue(component.dataBuffer.Material);
			protected override void CoreSetValue(AssemblyElement component, BOPropertyValue<IMaterial> value) => component.dataBuffer.Material = value.Value;
		}

		#endregion MaterialProperty Class (sealed)

		#region QuantityProperty Class (sealed)

		public sealed class QuantityProperty : BODecimalPropertyDescriptor<AssemblyElement>
		{
			private static readonly QuantityProperty sharedDescriptor = new QuantityProperty();

			[System.Diagnostics.DebuggerStepThrough]
			public static QuantityProperty GetDescriptor() => sharedDescriptor;
			private QuantityProperty() : base(PropertyIds.Quantity) { }



			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;
			/// <summary>
			/// Zero or more, with no upper limit. Precision comes from the workspace's
			/// MaterialQtyPrecision setting.
			/// </summary>
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, null, RangeBounds.Inclusive);

			protected override BOPropertyValue<double> CoreGetValue(AssemblyElement component) => component.dataBuffer.Quantity;
			protected override void CoreSetValue(AssemblyElement component, BOPropertyValue<double> value) => component.dataBuffer.Quantity = value.Value;
		}

		#endregion QuantityProperty Class (sealed)

		#region InventoryQtyProperty Class (sealed)

		public sealed class InventoryQtyProperty : BODecimalPropertyDescriptor<AssemblyElement>
		{
			private static readonly InventoryQtyProperty sharedDescriptor = new InventoryQtyProperty();

			[System.Diagnostics.DebuggerStepThrough]
			public static InventoryQtyProperty GetDescriptor() => sharedDescriptor;
			private InventoryQtyProperty() : base(PropertyIds.InventoryQty) { }



			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
			/// <summary>
			/// The value counts as calculated exactly while no override is stored in the buffer.
			/// </summary>
			protected override bool CoreIsCalculable(AssemblyElement component) => !component.dataBuffer.InventoryQty.HasValue;
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => false;
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, null, RangeBounds.Inclusive);

			/// <summary>
			/// Returns the override if there is one, otherwise the material's value. For example,
			/// with no override and a material InventoryQty of 5, this returns 5, and storing 3
			/// makes it return 3.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(AssemblyElement component) =>
				component.dataBuffer.InventoryQty ?? component.Material.InventoryQty;

			/// <summary>
			/// The value is stored through ToNullable. When the buffer ends up null, the getter
			/// falls back to the material again.
			/// </summary>
			protected override void CoreSetValue(AssemblyElement component, BOPropertyValue<double> value) =>
				component.dataBuffer.InventoryQty = value.ToNullable();
		}

		#endregion InventoryQtyProperty Class (sealed)

		#region MfgYieldFactorProperty Class (sealed)

		public sealed class MfgYieldFactorProperty : BODecimalPropertyDescriptor<AssemblyElement>
		{
			private static readonly MfgYieldFactorProperty sharedDescriptor = new MfgYieldFactorProperty();

			[System.Diagnostics.DebuggerStepThrough]
			public static MfgYieldFactorProperty GetDescriptor() => sharedDescriptor;
			private MfgYieldFactorProperty() : base(PropertyIds.MfgYieldFactor) { }



			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
			protected override bool CoreIsCalculable(AssemblyElement component) => !component.dataBuffer.MfgYieldFactor.HasValue;
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => false;
			/// <summary>
			/// Precision is fixed at 6 digits rather than taken from the workspace setting used by
			/// the other quantities.
			/// </summary>
			protected override int? CoreGetPrecision(IComponentContext context) => 6;
			/// <summary>
			/// Upper bound is 1, and only the maximum is named as included, unlike the Inclusive
			/// bounds used by the other quantities.
			/// </summary>
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, 1, RangeBounds.IncludeMax);

			protected override BOPropertyValue<double> CoreGetValue(AssemblyElement component) =>
				component.dataBuffer.MfgYieldFactor ?? component.Material.MfgYieldFactor;

			protected override void CoreSetValue(AssemblyElement component, BOPropertyValue<double> value) =>
				component.dataBuffer.MfgYieldFactor = value.ToNullable();
		}

		#endregion MfgYieldFactorProperty Class (sealed)

		#region DestructiveEvalQtyProperty Class (sealed)

		public sealed class DestructiveEvalQtyProperty : BODecimalPropertyDescriptor<AssemblyElement>
		{
			private static readonly DestructiveEvalQtyProperty sharedDescriptor = new DestructiveEvalQtyProperty();

			[System.Diagnostics.DebuggerStepThrough]
			public static DestructiveEvalQtyProperty GetDescriptor() => sharedDescriptor;
			private DestructiveEvalQtyProperty() : base(PropertyIds.DestructiveEvalQty) { }



			protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(true);
			/// <summary>
			/// Calculated while no override is stored, in the same way as InventoryQty.
			/// </summary>
			protected override bool CoreIsCalculable(AssemblyElement component) => !component.dataBuffer.DestructiveEvalQty.HasValue;
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => false;
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.MaterialQtyPrecision;
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, null, RangeBounds.Inclusive);

			/// <summary>
			/// Same fallback as InventoryQty: the override if present, otherwise the material's
			/// DestructiveEvalQty.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(AssemblyElement component) =>
				component.dataBuffer.DestructiveEvalQty ?? component.Material.DestructiveEvalQty;

			protected override void CoreSetValue(AssemblyElement component, BOPropertyValue<double> value) =>
				component.dataBuffer.DestructiveEvalQty = value.ToNullable();
		}

		#endregion DestructiveEvalQtyProperty Class (sealed)

		#endregion Nested Classes
	}
}
