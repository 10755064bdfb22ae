/*
 * Keeps one cached set of descriptors for each closed generic type: one for the unindexed base id
 * and one for each index 0 through 19. All of them are built once, in the static constructor, by a
 * factory that takes a BOPropertyId. Callers of GetDescriptor, GetSelector and TryGetDescriptor
 * get the same instance back for the same id.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class CustomFieldPropertyDescriptor<TDescriptor, TObject> : CustomFieldPropertyDescriptor<TObject>
		where TDescriptor : CustomFieldPropertyDescriptor<TDescriptor, TObject>
		where TObject : class, IBusinessObject
	{
		static readonly TDescriptor sharedDescriptor;
		static readonly TDescriptor[] sharedFieldDescriptors;

		internal CustomFieldPropertyDescriptor(BOPropertyId id) : base(id)
		{
		}

		public static TDescriptor GetDescriptor() => sharedDescriptor;

		public static TDescriptor GetDescriptor(int index) => sharedFieldDescriptors[index];

		/// <summary>
		/// A null index selects the unindexed descriptor; an index of 3 returns
		/// sharedFieldDescriptors[3].
		/// </summary>
		internal static Func<int?, ICustomFieldPropertyDescriptor> GetSelector() => (index) => { return (ICustomFieldPropertyDescriptor)(index is Int32 value ? GetDescriptor(value) : GetDescriptor()); };

		internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
		{
			// Ids with a different base, or with a non-int index, fall through and return false
			// with the default value.
			if (propertyId.Base == BaseId)
				if (!propertyId.HasIndex)
				{
					value = GetDescriptor();
					return true;
				}
				else if (propertyId.HasIndexOfType<int>())
				{
					// An int index outside 0 through 19 throws from the array access instead of
					// returning false.
					value = GetDescriptor(propertyId.GetIndexOfType<int>());
					return true;
				}

			value = default(IBOPropertyDescriptor);
			return false;
		}

		static CustomFieldPropertyDescriptor()
		{
			Func<BOPropertyId, TDescriptor> factory = DefaultFactory.CreateFactory<TDescriptor, BOPropertyId>();
			sharedDescriptor = factory((BOCorePropertyId)BaseId);

			// Sets the number of cached indexed descriptors, so valid indexes run from 0 to 19.
			sharedFieldDescriptors = new TDescriptor[20];

			for (int index = 0; index < sharedFieldDescriptors.Length; index++)
				sharedFieldDescriptors[index] = factory(BaseId.Indexed(index));
		}
	}
}
