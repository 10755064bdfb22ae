/*
 * Supplies the property descriptors through which ResourceClass reads and writes its name and
 * description. The private Descriptor maps the Name and Description property ids to their shared
 * descriptors and passes every other id to the base BODescriptor. Each descriptor class has a
 * private constructor and a single static instance. Its CoreGetValue reads the matching data
 * buffer field, and its CoreSetValue writes that field.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class ResourceClass
	{
		#region Logic

		private sealed class Descriptor : BODescriptor
		{
			#region Methods

			/// <summary>
			/// Ids are compared by equality, so an id with an index attached goes to the base
			/// lookup unless it equals one of these two.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		public sealed class NameProperty : BONamePropertyDescriptor<ResourceClass>
		{
			#region Descriptor management

			private static readonly NameProperty sharedDescriptor = new NameProperty();

			[DebuggerStepThrough]
			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty()
			{
			}
			#endregion

			#region Inherited members

			protected override BOPropertyValue<String> CoreGetValue(ResourceClass component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(ResourceClass component, BOPropertyValue<String> value)
			{
				// Only the Value part of the wrapper is stored in the buffer.
				component.dataBuffer.Name = value.Value;
			}

			#endregion
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceClass>
		{
			#region Descriptor management

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			[DebuggerStepThrough]
			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}

			#endregion

			#region Inherited members

			protected override BOPropertyValue<String> CoreGetValue(ResourceClass component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(ResourceClass component, BOPropertyValue<String> value)
			{
				// As with Name, only value.Value reaches the buffer.
				component.dataBuffer.Description = value.Value;
			}

			#endregion
		}

		#endregion
	}
}
