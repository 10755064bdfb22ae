using VALNOTEC.Core;
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Client.Model.Core.Features;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a material selection within a material library.
	/// </summary>
	[BOBaseModelType(typeof(BOBaseModel.Library))]
	[BMCollectionSupportsPartialContent(false)]
	[BODescriptorType(typeof(Selection<Library, MaterialSelectionCollection, MaterialSelection, SelectionData, SelectionDataBuffer>.BMObject.Descriptor))]
	public sealed class	MaterialSelection : Selection<Library, MaterialSelectionCollection, MaterialSelection, SelectionData, SelectionDataBuffer>.BMObject
	{
		/// <summary>
		/// Contains predefined fields that can be used in material substitution.
		/// </summary>
		public abstract class Fields : Selection<Library, MaterialSelectionCollection, MaterialSelection, SelectionData, SelectionDataBuffer>.BMObject.Fields
		{
			/// <summary>The product field.</summary>
			public static readonly ProductField					Product = new ProductField();
			/// <summary>The material type field.</summary>
			public static readonly TypeField					Type = new TypeField();
			/// <summary>The material name field.</summary>
			public static readonly NameField					Name = new NameField();
			/// <summary>The material description field.</summary>
			public static readonly DescriptionField				Description = new DescriptionField();
			/// <summary>The currency field.</summary>
			public static readonly CurrencyField				Currency = new CurrencyField();
			/// <summary>The base unit cost field.</summary>
			public static readonly BaseUnitCostField			BaseUnitCost = new BaseUnitCostField();
			/// <summary>The material assignment unit cost field.</summary>
			public static readonly UnitCostField				UnitCost = new UnitCostField();
			/// <summary>The resource field.</summary>
			public static readonly ResourceField				Resource = new ResourceField();
			/// <summary>The make or buy field.</summary>
			public static readonly MakeBuyField					MakeBuy = new MakeBuyField();
			/// <summary>The vendor field.</summary>
			public static readonly VendorField					Vendor = new VendorField();
			/// <summary>The cost source field.</summary>
			public static readonly CostSourceField				CostSource = new CostSourceField();
			/// <summary>The material assignment name field.</summary>
			public static readonly AssignmentNameField			AssignmentName = new AssignmentNameField();
			/// <summary>The material assignment description field.</summary>
			public static readonly AssignmentDescriptionField	AssignmentDescription = new AssignmentDescriptionField();
			/// <summary>The cost type field.</summary>
			public static readonly CostTypeField				CostType = new CostTypeField();
			/// <summary>The cost rule field.</summary>
			public static readonly CostRuleField				CostRule = new CostRuleField();

			/// <summary>
			/// This must stay below the field instances above. Static initializers run in textual
			/// order, so any field declared after this line would still be null when LoadItems runs
			/// over the Fields type.
			/// </summary>
			private static KeyedSetBuffer<string, Field>		items = VALNOTEC.ProPricer.Model.General.Selection.Fields.LoadItems(typeof(Fields));

			/// <summary>
			/// Initializes a new instance of the Fields class.
			/// </summary>
			protected Fields() {}

			/// <summary>
			/// Gets a material field for the specified definition.
			/// </summary>
			public static MaterialFieldField	GetMaterialField(ICustomFieldDefinition definition) { return new MaterialFieldField(definition, null); }

			/// <summary>
			/// Gets a material field for the specified definition name.
			/// </summary>
			public static MaterialFieldField	GetMaterialField(IComponentContext context, string definitionName, Type valueType) { return new MaterialFieldField(context, definitionName, valueType); }

			/// <summary>
			/// Gets a cost source field for the specified definition.
			/// </summary>
			public static CostSourceFieldField	GetCostSourceField(ICustomFieldDefinition definition) { return new CostSourceFieldField(definition, null); }

			/// <summary>
			/// Gets a cost source field for the specified definition name.
			/// </summary>
			public static CostSourceFieldField	GetCostSourceField(IComponentContext context, string definitionName, Type valueType) { return new CostSourceFieldField(context, definitionName, valueType); }

			/// <summary>
			/// Gets a vendor field for the specified definition.
			/// </summary>
			public static VendorFieldField		GetVendorField(ICustomFieldDefinition definition) { return new VendorFieldField(definition, null); }

			/// <summary>
			/// Gets a vendor field for the specified definition name.
			/// </summary>
			public static VendorFieldField		GetVendorField(IComponentContext context, string definitionName, Type valueType) { return new VendorFieldField(context, definitionName, valueType); }

			/// <summary>
			/// Gets a resource field for the specified definition.
			/// </summary>
			public static ResourceFieldField	GetResourceField(IResourceFieldDefinition definition) { return new ResourceFieldField(definition, null); }

			/// <summary>
			/// Gets a resource field for the specified definition name.
			/// </summary>
			public static ResourceFieldField	GetResourceField(IComponentContext context, string definitionName, Type valueType) { return new ResourceFieldField(context, definitionName, valueType); }

			/// <summary>
			/// Determines whether the specified field belongs to the material selection.
			/// </summary>
			/// <param name="item">The field.</param>
			/// <returns><c>true</c> if the field belongs to the material selection; otherwise, <c>false</c>.</returns>
			internal static bool	Contains(Field item)
			{
				// Standard fields are shared static instances, so membership is checked against
				// the loaded set. User-defined fields are created anew on each lookup and would
				// never be found there, so they are matched by category and concrete field type
				// instead.
				if (!item.UserDefined)
					return Algorithms.Contains((IEnumerable<Field>) items, item);

				// A user-defined field whose category has no matching field class here throws
				// rather than returning false. Standard is one such category, so a user-defined
				// field marked Standard throws.
				switch (item.Category)
				{
					case SelectionFieldCategory.Material:
						return item is MaterialFieldField;
					case SelectionFieldCategory.CostSource:
						return item is CostSourceFieldField;
					case SelectionFieldCategory.Vendor:
						return item is VendorFieldField;
					case SelectionFieldCategory.Resource:
						return item is ResourceFieldField;
					default:
						throw new InvalidCastException();
				}
			}

			/// <summary>
			/// Retrieves the field with the specified name, value type and category.
			/// </summary>
			/// <param name="context">The component context.</param>
			/// <param name="name">The field name.</param>
			/// <param name="valueType">The type of value assigned to the field.</param>
			/// <param name="category">The field category.</param>
			/// <returns>The field.</returns>
			internal static Field	GetField(IComponentContext context, string name, Type valueType, SelectionFieldCategory category)
			{
				// Only Standard fields are looked up by name among the shared instances. Every
				// other category builds a new field object on each call, so two calls with the
				// same name return distinct instances, not the same reference.
				switch (category)
				{
					case SelectionFieldCategory.Standard:
						return GetStandardField(name);
					case SelectionFieldCategory.Material:
						return GetMaterialField(context, name, valueType);
					case SelectionFieldCategory.CostSource:
						return GetCostSourceField(context, name, valueType);
					case SelectionFieldCategory.Vendor:
						return GetVendorField(context, name, valueType);
					case SelectionFieldCategory.Resource:
						return GetResourceField(context, name, valueType);
					default:
						throw new InvalidCastException();
				}
			}

			private static Field	GetStandardField(string name) { return items[name]; }

			/// <summary>
			/// Represents the product field.
			/// </summary>
			public sealed class ProductField : TextPropertyField<Product>
			{
				/// <summary>
				/// Initializes a new instance of the ProductField class with the specified descriptor.
				/// </summary>
				public ProductField()
					: base(VALNOTEC.ProPricer.Model.Product.NameProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Gets the identifier of the product field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Product.Name; } }

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Selects the product value from the specified item.
				/// </summary>
				/// <param name="source">The source from which the product value is being selected.</param>
				/// <returns>
				/// The product.
				/// </returns>
				protected override Product	SelectItemFrom(object source)
				{
					// A material assignment is tried first, then a library material. An assignment
					// with no parent product yields a null product rather than falling through to
					// the material branch. A source of any other type gives no value, so the
					// result is null.
					var result = SelectItemFrom<MaterialAssignment>(source, item => item.ParentProduct != null ? item.ParentProduct.Product : null) ?? SelectItemFrom<IMaterial>(source, item => item.ParentMaterialLibrary.ParentProduct);
					return result.HasValue ? (Product) result.Value : null;
				}
			}

			/// <summary>
			/// Represents the type of material field.
			/// </summary>
			public sealed class TypeField : Field<IBaseMaterial, MaterialType>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Type.Name; } }

				/// <summary>
				/// Gets the description of the field in a User Interface.
				/// </summary>
				public override String		Description(IComponentContext context) { return SelectionFieldDescription.MaterialType; }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<MaterialType>	GetValueCore(IBaseMaterial item) { return item.Type; }
			}

			/// <summary>
			/// Represents the name of material field.
			/// </summary>
			public sealed class NameField : Field<IBaseMaterial, string>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Name.Name; } }

				/// <summary>
				/// Gets the description of the field in a User Interface.
				/// </summary>
				public override String		Description(IComponentContext context) { return SelectionFieldDescription.MaterialName; }

				/// <summary>
				/// Determines whether this field requires a value toinclude it in the substitution.
				/// </summary>
				/// <returns><c>true</c> if field requires value, otherwise <c>false</c>.</returns>
				public override bool		ValueRequired() { return true; }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<string>	GetValueCore(IBaseMaterial item) { return item.Name; }
			}

			/// <summary>
			/// Represents the description of material field.
			/// </summary>
			public sealed class DescriptionField : Field<IBaseMaterial, string>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Description.Name; } }

				/// <summary>
				/// Gets the description of the field in a User Interface.
				/// </summary>
				public override String		Description(IComponentContext context) { return SelectionFieldDescription.PartDescription; }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<string>	GetValueCore(IBaseMaterial item) { return item.Description; }
			}

			/// <summary>
			/// Represents the currency of material field.
			/// </summary>
			public sealed class CurrencyField : Field<IBaseMaterial, string>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Currency.Name; } }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<string>	GetValueCore(IBaseMaterial item) { return item.Currency.GetNameOrDefault(); }
			}

			/// <summary>
			/// Represents the base unit cost of material field.
			/// </summary>
			public sealed class BaseUnitCostField : Field<IBaseMaterial, double>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.BaseUnitCost.Name; } }

				/// <summary>
				/// Determines whether the specified provider is defined.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>
				///   <c>true</c> if the specified item has unit cost; otherwise, <c>false</c>.
				/// </returns>
				public override bool IsDefined(IBaseMaterial item) { return item.HasUnitCost; }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<double> GetValueCore(IBaseMaterial item) { return item.UnitCost; }
			}

			/// <summary>
			/// Represents the resource of material field.
			/// </summary>
			public sealed class ResourceField : TextPropertyField<IBaseResource>
			{
				/// <summary>
				/// Initializes a new instance of the ResourceField class with the specified descriptor.
				/// </summary>
				public ResourceField()
					: base(BaseResourceDescriptor.NameProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Resource.Name; } }

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Selects the resource value from the specified item.
				/// </summary>
				/// <param name="source">The source item from which the resource value is selected.</param>
				/// <returns>The resource value.</returns>
				protected override IBaseResource	SelectItemFrom(object source)
				{
					// An assignment takes its resource from its resource assignment info, and a
					// library material takes its own resource. When neither type matches, the
					// result is null.
					var result =	SelectItemFrom<MaterialAssignment>(source, item => item.ResourceAssignmentInfo.Resource)
						??	SelectItemFrom<IMaterial>(source, item => item.Resource);
					// The selected value wraps the resource itself, so it is unwrapped once more
					// to reach the resource.
					return result.HasValue ? result.Value.Value : null;
				}
			}

			/// <summary>
			/// Represents the make or buy of material field.
			/// </summary>
			public sealed class MakeBuyField : Field<IBaseMaterial, MakeBuy>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.MakeBuy.Name; } }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<MakeBuy>	GetValueCore(IBaseMaterial item) { return item.MakeBuy; }
			}

			/// <summary>
			/// Represents the vendor of material field.
			/// </summary>
			public sealed class VendorField : Field<IBOComponent, string>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.Vendor.Name; } }

				/// <summary>
				/// Determines whether the specified provider is defined.
				/// </summary>
				/// <param name="item">The provider.</param>
				/// <returns><c>true</c> if the specified provider is defined; otherwise, <c>false</c>.</returns>
				public override Boolean		IsDefined(IBOComponent item)
				{
					// This must agree with GetValues. An assignment counts as defined only when it
					// has a cost source and that cost source has a vendor, which the assignment
					// branch of GetValues reads without null checks. A material counts as defined
					// when its cost sources are not undefined. Any other item type is never
					// defined.
					switch (item)
					{
						case MaterialAssignment assignment:
							return assignment.MaterialCostSource != null && assignment.MaterialCostSource.Vendor != null;
						case IMaterial material:
							return !material.CostSources.IsUndefined();
					}

					return false;
				}

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Gets all values of the field for the specified item.
				/// </summary>
				/// <param name="item">The item to get the values for.</param>
				/// <returns>
				/// The field values.
				/// </returns>
				protected override IEnumerable<BOPropertyValue<string>>	GetValues(IBOComponent item) 
				{ 
					// A material can carry several cost sources, so this field gives one value per
					// cost source, and Empty where a cost source has no vendor. For example, three
					// cost sources with vendors A, B and none give A, B, Empty. No cost sources at
					// all give a single Empty, so a material always yields at least one value.
					switch (item)
					{
						case IMaterial material:
							return material.CostSources.AllItems()
								.Select(costSource => costSource.Vendor != null ? (BOPropertyValue<string>) costSource.Vendor.Name
									: BOPropertyValue<string>.Empty)
								.DefaultIfEmpty(BOPropertyValue<string>.Empty);
					}

					// Every item that is not a material is treated as a material assignment, and
					// the cast throws for any other type. This path relies on IsDefined having
					// confirmed that the cost source and its vendor are present.
					return Iterators.Single(((MaterialAssignment) item).MaterialCostSource.Vendor.Name.ToPropertyValue());
				}

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<string>	GetValueCore(IBOComponent item) { throw new NotSupportedException(); }
			}

			/// <summary>
			/// Represents the cost source of material field.
			/// </summary>
			public sealed class CostSourceField : Field<IBaseMaterial, string>
			{
				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.CostSource.Name; } }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<string>	GetValueCore(IBaseMaterial item) { return item.CostSource; }
			}

			/// <summary>
			/// Represents a material field.
			/// </summary>
			public sealed class MaterialFieldField : CustomFieldField<IBOComponent>
			{
				/// <summary>
				/// Initializes a new instance of the MaterialFieldField class for the specified material field definition.
				/// </summary>
				/// <param name="definition">The material field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public MaterialFieldField(ICustomFieldDefinition definition, Type valueType)
					: base(definition.ComponentContext, definition, valueType)
				{
				}

				/// <summary>
				/// Initializes a new instance of the MaterialFieldField class for the specified material field definition.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <param name="definitionName">The name the associated material field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public MaterialFieldField(IComponentContext context, string definitionName, Type valueType)
					: base(context, definitionName, valueType)
				{
				}

				/// <summary>
				/// Gets the category of the selection field.
				/// </summary>
				public override SelectionFieldCategory	Category { get { return SelectionFieldCategory.Material; } }

				/// <summary>
				/// Retrieves the definition related to this field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <returns>The definition.</returns>
				protected override ICustomFieldDefinition	GetDefinition(IComponentContext context) { return context.Library?.MaterialFieldDefinitions.Find(this.definitionName); }

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				/// <returns>
				///   <c>true</c> if source type if supported, otherwise <c>false</c>.
				/// </returns>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Selects the item from the specified source.
				/// </summary>
				/// <param name="source">The source item from which the value is selected.</param>
				/// <returns>The item.</returns>
				protected override IBOComponent	SelectItemFrom(object source) { return source as MaterialAssignment ?? (IBOComponent) (source as IMaterial); }

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<CustomFieldValue> 	GetPropertyDescriptor(ICustomFieldDefinition definition) 
				{
					// Without an item, the descriptor for the material's custom field at the
					// definition's position is used. The position, not the name, selects the
					// property slot.
					return CustomFieldPropertyDescriptor<Material.Properties.CustomFieldProperty, IMaterial>.GetDescriptor(definition.Position);
				}

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <param name="item">The item.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<CustomFieldValue>	GetPropertyDescriptor(ICustomFieldDefinition definition, IBOComponent item)
				{
					// Assignments keep their own copy of material custom fields, so they need the
					// assignment's property descriptor at the same definition position. Every
					// other item falls back to the material descriptor.
					if (item is MaterialAssignment)
						return CustomFieldPropertyDescriptor<MaterialAssignment.CustomFieldProperty, MaterialAssignment>.GetDescriptor(definition.Position);

					return CustomFieldPropertyDescriptor<Material.Properties.CustomFieldProperty, IMaterial>.GetDescriptor(definition.Position);
				}
			}

			/// <summary>
			/// Represents a cost source field.
			/// </summary>
			public sealed class CostSourceFieldField : CustomFieldField<IBOComponent>
			{
				/// <summary>
				/// Initializes a new instance of the CostSourceFieldField class for the specified cost source field.
				/// </summary>
				/// <param name="definition">The cost source field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public CostSourceFieldField(ICustomFieldDefinition definition, Type valueType)
					: base(definition.ComponentContext, definition, valueType)
				{
				}

				/// <summary>
				/// Initializes a new instance of the CostSourceFieldField class for the specified cost source field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <param name="definitionName">Name of the cost source field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public CostSourceFieldField(IComponentContext context, string definitionName, Type valueType)
					: base(context, definitionName, valueType)
				{
				}

				/// <summary>
				/// Gets the category of the selection field.
				/// </summary>
				public override SelectionFieldCategory	Category { get { return SelectionFieldCategory.CostSource; } }

				/// <summary>
				/// Gets <see cref="Description(IComponentContext)"/> for this field.
				/// </summary>
				/// <param name="context">The component context containing this field.</param>
				/// <returns>description.</returns>
				public override String					Description(IComponentContext context) { return String.Format(SelectionFieldDescription.CostSourceField, this.definitionName); }

				/// <summary>
				/// Retrieves the definition related to this field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <returns>The definition.</returns>
				protected override ICustomFieldDefinition	GetDefinition(IComponentContext context) { return context.Library?.MaterialCostSourceFieldDefinitions.Find(this.definitionName); }

				/// <summary>
				/// Determines whether the specified provider is defined.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>
				///   <c>true</c> if the specified provider is defined; otherwise, <c>false</c>.
				/// </returns>
				public override bool	IsDefined(IBOComponent item)
				{
					// The field's definition must first resolve in the item's context. Without it,
					// no per-item check is meaningful and the field is not defined.
					if (!base.IsDefined(item.GetContext()))
						return false;

					switch (item)
					{
						// Unlike the standard vendor field, an assignment only needs a cost source
						// here. Its vendor is not checked.
						case MaterialAssignment assignment:
							return assignment.MaterialCostSource != null;
						case IMaterial material:
							return !material.CostSources.IsUndefined();
					}

					return false;
				}

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				/// <returns>
				///   <c>true</c> if source type if supported, otherwise <c>false</c>.
				/// </returns>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<CustomFieldValue> 	GetPropertyDescriptor(ICustomFieldDefinition definition) 
				{
					// The descriptor belongs to the cost source type, not the material, because
					// values are read from each cost source. The position of the definition
					// selects the slot.
					return CustomFieldPropertyDescriptor<MaterialCostSource.Properties.CustomFieldProperty, IMaterialCostSource>
						.GetDescriptor(definition.Position);
				}

				/// <summary>
				/// Selects the item from the specified source.
				/// </summary>
				/// <param name="source">The source item from which the value is selected.</param>
				/// <returns>The item.</returns>
				protected override IBOComponent	SelectItemFrom(object source) { return source as MaterialAssignment ?? (IBOComponent) (source as IMaterial); }

				/// <summary>
				/// Gets the values of this field.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>The values.</returns>
				protected override IEnumerable<BOPropertyValue<object>>	GetValues(IBOComponent item)
				{
					// A material yields one value per cost source from the base lookup. A material
					// with no cost sources yields a single Empty, so the sequence is never empty.
					switch (item)
					{
						case IMaterial material:
							return material.CostSources.AllItemsCore()
								.Select(costSource => base.GetValueCore(costSource))
								.DefaultIfEmpty(BOPropertyValue<object>.Empty);
					}

					// Any item that is not a material is cast to a material assignment, and the
					// cast throws for other types. The assignment's cost source is passed to the
					// base lookup, which IsDefined has required to be non-null.
					var assignment = (MaterialAssignment) item;
					return Iterators.Single(base.GetValueCore(assignment.MaterialCostSource));
				}

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The provider.</param>
				/// <returns>The property value.</returns>
				protected override BOPropertyValue<Object>	GetValueCore(IBOComponent item) { throw new NotSupportedException(); }
			}

			/// <summary>
			/// Represents a vendor field.
			/// </summary>
			public sealed class VendorFieldField : CustomFieldField<IBOComponent>
			{
				/// <summary>
				/// Initializes a new instance of the VendorFieldField class for the specified vendor field.
				/// </summary>
				/// <param name="definition">The vendor field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public VendorFieldField(ICustomFieldDefinition definition, Type valueType)
					: base(definition.ComponentContext, definition, valueType)
				{
				}

				/// <summary>
				/// Initializes a new instance of the VendorFieldField class for the specified vendor field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <param name="definitionName">Name of the vendor field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public VendorFieldField(IComponentContext context, string definitionName, Type valueType)
					: base(context, definitionName, valueType)
				{
				}

				/// <summary>
				/// Gets the category of the selection field.
				/// </summary>
				public override SelectionFieldCategory	Category { get { return SelectionFieldCategory.Vendor; } }

				/// <summary>
				/// Gets <see cref="Description(IComponentContext)"/> for this field.
				/// </summary>
				/// <param name="context">The component context containing this field.</param>
				/// <returns>description.</returns>
				public override String					Description(IComponentContext context) { return String.Format(SelectionFieldDescription.VendorField, this.definitionName); }

				/// <summary>
				/// Retrieves the definition related to this field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <returns>The definition.</returns>
				protected override ICustomFieldDefinition	GetDefinition(IComponentContext context) { return context.Library?.VendorFieldDefinitions.Find(this.definitionName); }

				/// <summary>
				/// Determines whether the specified provider is defined.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>
				///   <c>true</c> if the field is defined; otherwise, <c>false</c>.
				/// </returns>
				public override bool	IsDefined(IBOComponent item)
				{
					// As with cost source fields, the definition must resolve in the item's
					// context before the item itself is inspected.
					if (!base.IsDefined(item.GetContext()))
						return false;

					switch (item)
					{
						// Only the cost source is required here. Its vendor is not checked, even
						// though GetValues reads through it.
						case MaterialAssignment assignment:
							return assignment.MaterialCostSource != null;
						case IMaterial material:
							return !material.CostSources.IsUndefined();
					}

					return false;
				}

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				/// <returns>
				///   <c>true</c> if source type if supported, otherwise <c>false</c>.
				/// </returns>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Selects the item from the specified source.
				/// </summary>
				/// <param name="source">The source item from which the value is selected.</param>
				/// <returns>The item.</returns>
				protected override IBOComponent	SelectItemFrom(object source) { return source as MaterialAssignment ?? (IBOComponent) (source as IMaterial); }

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<CustomFieldValue> 	GetPropertyDescriptor(ICustomFieldDefinition definition) 
				{
					// Values come from vendor objects, so the vendor's custom field descriptor is
					// used at the definition position.
					return CustomFieldPropertyDescriptor<Vendor.CustomFieldProperty, Vendor>.GetDescriptor(definition.Position);
				}

				/// <summary>
				/// Gets the values of this field.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>The values.</returns>
				protected override IEnumerable<BOPropertyValue<object>>	GetValues(IBOComponent item) 
				{ 
					// Each cost source of a material contributes the value read from its vendor.
					// No cost sources give a single Empty, so the sequence always holds at least
					// one value.
					switch (item)
					{
						case IMaterial material:
							return	material.CostSources.AllItemsCore()
								.Select(costSource => base.GetValueCore(costSource.Vendor))
								.DefaultIfEmpty(BOPropertyValue<object>.Empty);
					}

					// Non-material items are cast to a material assignment, and the cast throws
					// for other types. The value is read from the vendor of the assignment's cost
					// source.
					var assignment = (MaterialAssignment) item;
					return Iterators.Single(base.GetValueCore(assignment.MaterialCostSource.Vendor));
				}

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The provider.</param>
				/// <returns>The property value.</returns>
				protected override BOPropertyValue<Object>	GetValueCore(IBOComponent item) { throw new NotSupportedException(); }
			}

			/// <summary>
			/// Represents a resource field field.
			/// </summary>
			public sealed class ResourceFieldField : ResourceFieldField<IBOComponent>
			{
				/// <summary>
				/// Initializes a new instance of the ResourceFieldField class for the specified resource field definition.
				/// </summary>
				/// <param name="definition">The resource field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public ResourceFieldField(IResourceFieldDefinition definition, Type valueType)
					: base(definition.ComponentContext, definition, valueType)
				{
				}

				/// <summary>
				/// Initializes a new instance of the ResourceFieldField class for the specified resource field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <param name="definitionName">Name of the resource field definition.</param>
				/// <param name="valueType">The type of value assigned to the field.</param>
				public ResourceFieldField(IComponentContext context, string definitionName, Type valueType)
					: base(context, definitionName, valueType)
				{
				}

				/// <summary>
				/// Gets <see cref="Description(IComponentContext)"/> for this field.
				/// </summary>
				/// <param name="context">The component context containing this field.</param>
				/// <returns>description.</returns>
				public override String					Description(IComponentContext context) { return String.Format(SelectionFieldDescription.ResourceField, this.definitionName); }

				/// <summary>
				/// Retrieves the definition related to this field.
				/// </summary>
				/// <param name="context">The component context.</param>
				/// <returns>The definition.</returns>
				protected override IResourceFieldDefinition	GetDefinition(IComponentContext context) { return context.Library?.ResourceFieldDefinitions.Find(this.definitionName); }

				/// <summary>
				/// Determines whether this field can be selected for the specified source type.
				/// </summary>
				/// <param name="sourceType">The type of material item.</param>
				/// <returns>
				///   <c>true</c> if source type if supported, otherwise <c>false</c>.
				/// </returns>
				public override bool	IsSupported(Type sourceType) { return sourceType.Is<MaterialAssignment>() || sourceType.Is<IMaterial>(); }

				/// <summary>
				/// Selects the item from the specified source.
				/// </summary>
				/// <param name="source">The source item from which the value is selected.</param>
				/// <returns>The item.</returns>
				protected override IBOComponent	SelectItemFrom(object source) { return source as MaterialAssignment ?? (IBOComponent) (source as IMaterial); }

				/// <summary>
				/// Retrieves the item from which to read the field values.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>The item holding the field values.</returns>
				protected override IBOComponent	GetPropertyItem(IBOComponent item) 
				{ 
					// An assignment keeps its resource field values on its resource assignment
					// info, not on itself. Other items hold the values directly.
					// GetPropertyDescriptor(definition, item) must pick the descriptor that
					// matches the object returned here.
					return	item is MaterialAssignment assignment ? assignment.ResourceAssignmentInfo : item;
				}

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<IResourceFieldStandardValue> GetPropertyDescriptor(IResourceFieldDefinition definition) 
				{
					return Material.Properties.ResourceFieldProperty.GetDescriptor(definition.Position);
				}

				/// <summary>
				/// Retrieves the property descriptor of this field for the specified definition.
				/// </summary>
				/// <param name="definition">The associated field definition.</param>
				/// <param name="item">The item.</param>
				/// <returns>The property descriptor.</returns>
				protected override IBOPropertyDescriptor<IResourceFieldStandardValue> GetPropertyDescriptor(IResourceFieldDefinition definition, IBOComponent item)
				{
					// Materials use the material resource field descriptor. Every other item is
					// assumed to be read through its resource assignment info, so it gets that
					// descriptor at the same definition position, matching GetPropertyItem.
					return	item is IMaterial ? Material.Properties.ResourceFieldProperty.GetDescriptor(definition.Position) :
						ResourceAssignmentInfo.ResourceFieldProperty.GetDescriptor(definition.Position);
				}
			}

			/// <summary>
			/// Represents a material assignment name field.
			/// </summary>
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class AssignmentNameField : TextPropertyField<MaterialAssignment>
			{
				/// <summary>
				/// Initializes a new instance of the AssignmentNameField class with specified descriptor.
				/// </summary>
				public AssignmentNameField()
					: base(MaterialAssignment.NameProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.MaterialName.Name; } }

				/// <summary>
				/// Gets the description of the substitution field in a User Interface.
				/// </summary>
				public override String		Description(IComponentContext context) { return SelectionFieldDescription.Material; }

				/// <summary>
				/// Determines whether this field requires a value toinclude it in the substitution.
				/// </summary>
				/// <returns><c>true</c> if field requires value, otherwise <c>false</c>.</returns>
				public override bool		ValueRequired() { return true; }
			}

			/// <summary>
			/// Represents a material assignment description field.
			/// </summary>
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class AssignmentDescriptionField : TextPropertyField<MaterialAssignment>
			{
				/// <summary>
				/// Initializes a new instance of the AssignmentDescriptionField class with specified descriptor.
				/// </summary>
				public AssignmentDescriptionField()
					: base(MaterialAssignment.DescriptionProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.MaterialDescription.Name; } }

				/// <summary>
				/// Gets the description of the substitution field in a User Interface.
				/// </summary>
				public override String		Description(IComponentContext context) { return SelectionFieldDescription.MaterialDescription; }
			}

			/// <summary>
			/// Represents a material assignment cost type field.
			/// </summary>
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class CostTypeField : Field<MaterialAssignment, MaterialCostSourceType>
			{
				/// <summary>
				/// Determines whether the specified provider is defined.
				/// </summary>
				/// <param name="item">The item.</param>
				/// <returns>
				///   <c>true</c> if the specified provider is defined; otherwise, <c>false</c>.
				/// </returns>
				public override Boolean		IsDefined(MaterialAssignment item) { return item.MaterialCostSource != null; }

				/// <summary>
				/// Gets the identifier of the field.
				/// </summary>
				internal override string	Name { get { return PropertyIds.CostType.Name; } }

				/// <summary>
				/// Retrieves the value of the field for the specified item.
				/// </summary>
				/// <param name="item">The string value.</param>
				protected override BOPropertyValue<MaterialCostSourceType>	GetValueCore(MaterialAssignment item) { return item.MaterialCostSource.Type; }
			}

			/// <summary>
			/// Represents the material assignment cost rule field.
			/// </summary>
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class CostRuleField : TextPropertyField<MaterialAssignment>
			{
				/// <summary>
				/// Initializes a new instance of the CostRuleField class with specified descriptor.
				/// </summary>
				public CostRuleField()
					: base(MaterialAssignment.CostRuleProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Determines whether this field can be selected for the specified target context.
				/// </summary>
				/// <param name="context">The target context.</param>
				/// <returns><c>true</c> if field supported, <c>false</c> otherwise.</returns>
				public override bool	IsDefined(IComponentContext context) { return true; }
			}

			/// <summary>
			/// Represents the material assignment unit cost field.
			/// </summary>
			[Feature(FeatureId.ProposalMaterialInput)]
			public sealed class UnitCostField : NumericPropertyField<MaterialAssignment, double>
			{
				/// <summary>
				/// Initializes a new instance of the UnitCostField class with specified descriptor.
				/// </summary>
				public UnitCostField()
					: base(MaterialAssignment.UnitCostProperty.GetDescriptor())
				{
				}

				/// <summary>
				/// Determines whether this field requires a value toinclude it in the substitution.
				/// </summary>
				/// <returns><c>true</c> if field requires value, otherwise <c>false</c>.</returns>
				public override bool	ValueRequired() { return true; }
			}
		}

		/// <summary>
		/// A private constructor leaves this class to be instantiated only from within itself.
		/// </summary>
		private	MaterialSelection() {}

		/// <summary>
		/// This delegates to the nested Fields rules. A user-defined field with an unsupported
		/// category therefore throws rather than returning false.
		/// </summary>
		internal override Boolean	ContainsField(Field field) { return Fields.Contains(field); }

		/// <summary>
		/// The selection's own component context is passed on, so user-defined fields resolve their
		/// definitions against this selection's library.
		/// </summary>
		internal override Field	GetField(String name, Type valueType, SelectionFieldCategory category) { return Fields.GetField(this.ComponentContext, name, valueType, category); }
	}
}
