/*
 * Holds the direct rate overrides of a parent, with a resource-keyed index kept beside the base
 * item storage and updated in every storage hook. Lookups by resource go through this index. New
 * items are created from elements of the parent's direct rate table. Copying replaces the target's
 * overrides, mapping each resource by name when the two parents use different libraries.
 */
namespace VALNOTEC.ProPricer.Model
{
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using System.Collections.Generic;

	public sealed class DirectRateOverrideCollection : RateOverride<DirectRateOverrideCollection, DirectRateOverride, DirectRateOverrideData, DirectRateOverrideDataBuffer, BOEditContext<DirectRateOverrideDataBuffer>>.BMCollection, IMapper<DirectRateOverride, Resource>
	{
		/// <summary>
		/// Created together with the item storage; the collection itself serves as the mapper, with
		/// Map keying each override by its Resource.
		/// </summary>
		private KeyedSetBuffer<Resource, DirectRateOverride> resourceIndex;

		private DirectRateOverrideCollection()
		{
		}

		protected override bool IsAddableCore()
		{
			// Overrides can be added only when the parent has a direct rate table.
			return Parent.DirectRateTable != null;
		}

		public DirectRateOverride AddNew(IEditClient client, IResourceRateTableElement element)
		{
			return AddNewCore(client, element);
		}

		internal IResourceRateTableElement GetTableElement(Resource resource)
		{
			if (resource == null)
				return null;

			// A null resource or a missing direct rate table both yield null.
			return Parent.DirectRateTable?.Elements.Find(resource);
		}

		Resource IMapper<DirectRateOverride, Resource>.Map(DirectRateOverride source)
		{
			return source.Resource;
		}

		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);

			resourceIndex = new KeyedSetBuffer<Resource, DirectRateOverride>(capacity, this);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();

			resourceIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();

			resourceIndex = null;
		}

		protected override void CoreAddItem(DirectRateOverride item)
		{
			base.CoreAddItem(item);

			resourceIndex.Add(item);
		}

		protected override void CoreRemoveItem(DirectRateOverride item)
		{
			base.CoreRemoveItem(item);

			// Removal is keyed by item.Resource, which matches the key used at add time because an
			// override's resource does not change after initialization.
			resourceIndex.Remove(item.Resource);
		}

		public DirectRateOverride Find(Resource resource)
		{
			using (OpenAccessibleScope())
				return FindInternal(resource);
		}

		internal DirectRateOverride FindInternal(Resource resource)
		{
			// A resource with no override gives the default value, null.
			return resourceIndex.Find(resource).GetValueOrDefault();
		}

		protected override void CopyToCore(DirectRateOverrideCollection target)
		{
			// The target is emptied first, so the copy replaces its overrides rather than merging
			// with them.
			target.DeleteAll();

			foreach (DirectRateOverride overrideItem in this.ItemsToCopy())
			{
				Resource targetResource = overrideItem.Resource;
				// Within the same library the resource object is reused; otherwise the resource
				// with the same name is taken from the target library.
				if (Parent.Library != target.Parent.Library)
					targetResource = target.Parent.Library.Resources.Find(targetResource.Name).Value();

				// Called on target, so the new override is built from the target's own direct rate
				// table element.
				DirectRateOverride newOverride = target.CreateOverride(targetResource);
				try
				{
					overrideItem.CopyTo(newOverride);

					newOverride.EndEdit(null);
				}
				catch
				{
					// A failed copy cancels the edit of the override being created and rethrows;
					// overrides already ended in earlier iterations remain in the target.
					newOverride.CancelEdit(null);

					throw;
				}
			}
		}

		private DirectRateOverride CreateOverride(Resource resource)
		{
			IResourceRateTableElement element = GetTableElement(resource);
			return AddNew(null, element);
		}
	}
}
