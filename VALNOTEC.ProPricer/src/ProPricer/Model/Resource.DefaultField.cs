/*
 * Exposes a resource's default field values, addressed by index, as a collection backed by the
 * DefaultFields slot of the resource's data buffer. DefaultFieldCollection gets the shared
 * DefaultFieldProperty descriptor, and that descriptor's GetBuffer returns the buffer slot by
 * reference, so reads and writes go to the resource's own field rather than a copy.
 * TryGetDescriptor maps a property id back to a descriptor: the unindexed base id gets the shared
 * instance, and an Int32-indexed id gets a new one.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Resource
	{
		#region Fields

		/// <summary>
		/// Created on the first read of the DefaultFields property and reused after that.
		/// </summary>
		private DefaultFieldCollection defaultFields;

		#endregion

		#region Resource fields

		public sealed class DefaultFieldCollection : ResourceFieldCollection<Resource>
		{
			#region Constructors

			internal DefaultFieldCollection(Resource parent)
				: base(parent)
			{
			}

			#endregion

			#region Properties

			protected override ResourceFieldPropertyDescriptorBase<Resource> GetFieldDescriptor()
			{
				return DefaultFieldProperty.GetDescriptor();
			}

			#endregion
		}

		public sealed class DefaultFieldProperty : ResourceFieldPropertyDescriptor<Resource>
		{
			#region Descriptor management

			public new static readonly BOCorePropertyId BaseId = PropertyIds.DefaultField;

			private static readonly DefaultFieldProperty sharedDescriptor = new DefaultFieldProperty(BaseId);

			public static DefaultFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			public static DefaultFieldProperty GetDescriptor(Int32 index)
			{
				// Each call allocates a new descriptor; only the unindexed one is shared.
				return new DefaultFieldProperty(BaseId.Indexed(index));
			}

			/// <summary>
			/// Returns false with a null value when the base id differs, or when an index is
			/// present but is not an Int32, so callers can fall through to other lookups.
			/// </summary>
			internal static Boolean TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId) {
					if (!propertyId.HasIndex) {
						value = sharedDescriptor;
						return true;
					}

					if (propertyId.HasIndexOfType<Int32>()) {
						value = new DefaultFieldProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}

			#endregion

			#region Constructors

			private DefaultFieldProperty(BOPropertyId id)
				: base(id)
			{
			}

			#endregion

			#region Inherited members

			internal override ref ResourceFieldCollectionBuffer GetBuffer(Resource component)
			{
				return ref component.dataBuffer.DefaultFields;
			}
			#endregion
		}

		#endregion
	}
}
