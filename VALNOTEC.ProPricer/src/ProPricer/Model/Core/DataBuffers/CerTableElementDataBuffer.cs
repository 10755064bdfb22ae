/*
 * Holds one element of a table. The element is a resource group with a base level and a factor,
 * and it has two nested buffer types. BaseFilterItem selects resources by a specific resource, a
 * resource type or a resource class, plus resource field filters. UpdateContent and PushContent
 * move its data to and from its DTO. DerivativeElement pairs a resource and factor with resource
 * field rules and a default factor. Entity links go through SetReferenceField rather than being
 * assigned directly. Each nested buffer must be initialized before its ResourceFields is used, and
 * it disposes ResourceFields before its base.
 */
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class CerTableElementDataBuffer : BODataBuffer
	{
		#region Constructor

		private CerTableElementDataBuffer()
		{
		}

		#endregion

		#region BaseFilterItem

		/// <summary>
		/// One filter row; Type decides which selector matters: Resource for the resource kind,
		/// ResourceType for the type kind, ResourceClass for the class kind.
		/// </summary>
		public class BaseFilterItem : BODataBuffer
		{
			#region Fields

			internal ResourceGroupBaseFilterAction Action;
			/// <summary>
			/// The defaults (Resource type with Any resource) match the state the Type setter
			/// produces for the resource kind.
			/// </summary>
			private ResourceGroupBaseFilterItemType type = ResourceGroupBaseFilterItemType.Resource;
			private FilterValue<Resource>? resource = Any.Value;
			internal ResourceType? ResourceType;

			private ResourceClass resourceClass;
			internal ResourceFieldsFilterBuffer ResourceFields;

			#endregion

			#region Constructor

			internal BaseFilterItem()
			{
			}

			#endregion

			#region Properties

			internal ResourceGroupBaseFilterItemType Type
			{
				get
				{
					return type;
				}

				// Setting the same type returns early so the current selection survives; any real
				// change clears all selectors, and the resource kind gets Any while other kinds
				// get null.
				set
				{
					if( type == value )
					{
						return;
					}

					type = value;

					if( value.IsResource() )
					{
						Resource = Any.Value;
					}
					else
					{
						Resource = null;
					}

					ResourceType = null;
					ResourceClass = null;
				}
			}

			internal FilterValue<Resource>? Resource
			{
				get
				{
					return resource;
				}

				// Both the old and new filter values are unwrapped to a Resource, falling back to
				// null, so SetReferenceField sees the change; the local copy is then dropped and
				// the field is stored directly.
				set
				{
					var oldResource = resource.GetValueOrDefault().ToValue((Resource)null);
					SetReferenceField(ref oldResource, value.GetValueOrDefault().ToValue((Resource)null));

					resource = value;
				}
			}

			internal ResourceClass ResourceClass
			{
				get
				{
					return resourceClass;
				}

				set
				{
					SetReferenceField(ref resourceClass, value);
				}
			}

			#endregion

			#region Methods

			internal override void Initialize(General.BusinessObject owner)
			{
				base.Initialize(owner);

				// Binds the resource field filters to this buffer and to the library's field
				// definitions; this needs the owner set by base.Initialize.
				ResourceFields.Initialize(this, owner.ComponentContext.Library.ResourceFieldDefinitions);
			}

			protected override void InitializeClone()
			{
				base.InitializeClone();

				// Rebinds the cloned resource field filters to the clone instead of the original.
				ResourceFields.InitializeClone(this);
			}

			internal override void Dispose()
			{
				ResourceFields.Dispose();

				base.Dispose();
			}

			/// <summary>
			/// Setting Type first clears every selector, so only the branch matching the source
			/// type fills one. The branches test the raw source type, so an Undefined source gets
			/// Resource type with Any. For the resource kind, ResourceId is expected to be present.
			/// </summary>
			internal void UpdateContent(Data.Core.DTO.CerTableElementData.BaseFilterItem source)
			{
				Action = source.Action;

				var type = source.Type;

				Type = type.IsUndefined() ? ResourceGroupBaseFilterItemType.Resource : type;

				if( type.IsType() )
				{
					ResourceType = source.ResourceType;
				}
				else if( type.IsClass() )
				{
					ResourceClass = source.ResourceClassId.HasValue ?
						Owner.LibraryEntityManager.ResourceClass.Resolve(source.ResourceClassId.Value) : null;
				}
				else if( type.IsResource() )
				{
					Resource = Owner.LibraryEntityManager.Resource.Resolve(source.ResourceId.Value).ToFilterValue();
				}
				else
				{
					Resource = Any.Value;
				}

				ResourceFields.UpdateContent(source.ResourceFields.Data, source.TextResourceFields);
			}

			/// <summary>
			/// Mirrors UpdateContent. A resource row with Any is written as Undefined with no id,
			/// and reading that back yields Resource plus Any again. A class row with no class
			/// leaves ResourceClassId untouched.
			/// </summary>
			internal void PushContent(Data.Core.DTO.CerTableElementData.BaseFilterItem target)
			{
				target.Action = Action;

				var type = Type;

				if( type.IsType() )
				{
					target.ResourceType = ResourceType;
				}
				else if( type.IsClass() )
				{
					if( ResourceClass != null )
					{
						target.ResourceClassId = ResourceClass.Id;
					}
				}
				else if( !Resource.IsAny() )
				{
					target.ResourceId = Resource.GetValue().Id;
				}
				else
				{
					type = ResourceGroupBaseFilterItemType.Undefined;
				}

				target.Type = type;

				ResourceFields.PushContent(ref target.ResourceFields.Data, ref target.TextResourceFields);
			}

			/// <summary>
			/// Assigns the type field directly, bypassing the Type setter, so the selectors copied
			/// next are not reset by a type change.
			/// </summary>
			internal void UpdateContent(CerTableElementDataBuffer.BaseFilterItem source)
			{
				Action = source.Action;

				type = source.Type;
				Resource = source.Resource;
				ResourceType = source.ResourceType;
				ResourceClass = source.ResourceClass;

				source.ResourceFields.CopyTo(ref ResourceFields);
			}

			/// <summary>
			/// Equality is split: NonKeyDataEquals covers only Action, and KeyDataEquals covers the
			/// selection and the resource fields.
			/// </summary>
			internal bool DataEquals(CerTableElementDataBuffer.BaseFilterItem other)
			{
				return
					NonKeyDataEquals(other) &&
					KeyDataEquals(other);
			}

			internal bool NonKeyDataEquals(CerTableElementDataBuffer.BaseFilterItem other)
			{
				return
					Action == other.Action;
			}

			internal bool KeyDataEquals(CerTableElementDataBuffer.BaseFilterItem other)
			{
				return
					ElementDataEquals(other) &&
					ResourceFields.DataEquals(other.ResourceFields);
			}

			/// <summary>
			/// Rows of different types are never equal; otherwise only the selector relevant to the
			/// shared type is compared, and unused selectors are ignored.
			/// </summary>
			internal bool ElementDataEquals(CerTableElementDataBuffer.BaseFilterItem other)
			{
				if( Type == other.Type )
				{
					if( Type.IsResource() )
					{
						return Resource == other.Resource;
					}

					if( Type.IsType() )
					{
						return ResourceType == other.ResourceType;
					}

					return ResourceClass == other.ResourceClass;
				}

				return false;
			}

			#endregion
		}

		#endregion

		#region DerivativeElement

		public sealed class DerivativeElement : BODataBuffer
		{
			#region Fields

			private Resource resource;
			private Factor factor;
			internal ResourceFieldsRuleBuffer ResourceFields;
			internal double DefaultFactor;

			#endregion

			#region Constructor

			private DerivativeElement()
			{
			}

			#endregion

			#region Properties

			internal Resource Resource
			{
				get
				{
					return resource;
				}

				set
				{
					SetReferenceField(ref resource, value);
				}
			}

			internal Factor Factor
			{
				get
				{
					return factor;
				}

				set
				{
					SetReferenceField(ref factor, value);
				}
			}

			#endregion

			#region Methods

			internal override void Initialize(General.BusinessObject owner)
			{
				base.Initialize(owner);

				ResourceFields.Initialize(this, owner.ComponentContext.Library.ResourceFieldDefinitions);
			}

			protected override void InitializeClone()
			{
				base.InitializeClone();

				ResourceFields.InitializeClone(this);
			}

			internal override void Dispose()
			{
				ResourceFields.Dispose();

				base.Dispose();
			}

			/// <summary>
			/// Compares only the resource and the resource field rules; Factor and DefaultFactor
			/// are not part of the key.
			/// </summary>
			internal bool KeyDataEquals(CerTableElementDataBuffer.DerivativeElement other)
			{
				return
					Resource.Equals(other.Resource) &&
					ResourceFields.DataEquals(other.ResourceFields);
			}

			#endregion
		}

		#endregion

		#region Fields

		private ResourceGroup resourceGroup;
		internal string BaseLevel;
		private Factor factor;

		#endregion

		#region Properties

		internal ResourceGroup ResourceGroup
		{
			get
			{
				return resourceGroup;
			}

			set
			{
				SetReferenceField(ref resourceGroup, value);
			}
		}

		internal Factor Factor
		{
			get
			{
				return factor;
			}

			set
			{
				SetReferenceField(ref factor, value);
			}
		}

		#endregion
	}
}
