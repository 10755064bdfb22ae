using VALNOTEC.Core;
using System;
using System.Diagnostics;
using System.Linq;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	/// <summary>
	/// Field order in WriteContent and ReadContent must match exactly, because the stream carries
	/// no field names.
	/// </summary>
	[Serializable]
	internal struct AttachmentData : IDataUnit, IIdProvider
	{
		internal EntityId Id;
		internal string FileName;
		internal bool Printable;
		internal LobHandle LobHandle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		EntityId IIdProvider<EntityId>.Id
		{
			get { return Id; }
		}

		/// <summary>
		/// Write order is Id, FileName, Printable, LobHandle; ReadContent reads back in the same
		/// order.
		/// </summary>
		public void WriteContent(DataUnitWriter writer)
		{
			writer.Write(Id);
			writer.Write(FileName);
			writer.Write(Printable);
			DataUnitSerializer.Write(writer, LobHandle);
		}

		public void ReadContent(DataUnitReader reader)
		{
			reader.Read(out Id);
			reader.Read(out FileName);
			reader.Read(out Printable);
			DataUnitSerializer.Read(reader, out LobHandle);
		}
	}

	internal struct AttachmentCollectionData : IDataUnit
	{
		internal DataContainer<AttachmentData> Items;
		internal DataContainer<EntityId> DeleteSet;

		/// <summary>
		/// Gives every attachment in a copied collection a fresh Id while its LobHandle points at
		/// the persistent content stored under the old Id, so the copy shares stored file content
		/// with the source.
		/// </summary>
		internal void InitializeCopy()
		{
			for (var i = 0; i < Items.Count; i++)
			{
				var item = Items[i];
				item.LobHandle = LobHandle.Persistent((Guid) item.Id);
				item.Id = EntityId.NewId();
				Items.Items[i] = item;
			}
		}

		/// <summary>
		/// Replaces this collection with the other one, removing the other's deleted Ids from the
		/// current items, combining both delete sets, and keeping the current stored LobHandle for
		/// non-temporary items that already exist here.
		/// </summary>
		internal void Merge(AttachmentCollectionData other)
		{
			// Current State
			var items = Items;
			var deleteSet = DeleteSet;

			// New State
			var otherItems = other.Items;
			var otherDeleteSet = other.DeleteSet;

			// Apply the delete set from the new state to the stored state.
			if (otherDeleteSet.Count != 0)
			{
				foreach (var itemId in otherDeleteSet.Items)
				{
					// An Id in the other delete set may not exist in the current items, in which
					// case there is nothing to remove.
					var index = items.Items.FindIndex(itemId);
					if (index >= 0)
						items.Items.RemoveAt(index);
				}
			}

			// Mark any new delete items as deleted.
			if (deleteSet.Count != 0)
			{
				if (otherDeleteSet.Count == 0)
				{
					// With no deletions in the other state, the current delete set is carried over
					// unchanged.
					otherDeleteSet = deleteSet;
				}
				else
				{
					foreach (var itemId in deleteSet.Items)
						otherDeleteSet.Add(itemId);
				}
			}	

			// Use the LobHandle from the current state if the LobHandle on the new item data is not temporary.
			if (items.Count != 0)
			{
				for (var i = 0; i < otherItems.Count; i++)
				{
					var item = otherItems[i];
					// A temporary handle means new content was uploaded for this item, so it is
					// kept rather than replaced by the stored handle.
					if (!item.LobHandle.IsTemporary)
					{
						var itemIndex = items.Items.FindIndex(item.Id);
						if (itemIndex >= 0)
						{
							var currentItem = items[itemIndex];
							if (currentItem.LobHandle.HasValue)
							{
								item.LobHandle = currentItem.LobHandle;
								otherItems.Items[i] = item;
							}
						}
					}
				}
			}

			// Update the state with the new merge results.
			Items = otherItems;
			DeleteSet = otherDeleteSet;
		}

		public void WriteContent(DataUnitWriter writer)
		{
			writer.Write(Items);
			writer.Write(DeleteSet);
		}

		public void ReadContent(DataUnitReader reader)
		{
			reader.Read(out Items);
			reader.Read(out DeleteSet);
		}
	}
}
