/*
 * Keeps an entity's attachment list as value-type entries in a deque. Through the owner's
 * LobStorageManager it also manages the reference counts of the large-object handles those entries
 * carry. UpdateContent merges loaded data into the buffer. PushContent turns the edited buffer and
 * its original into a DTO holding the changed items and a delete set. GetContent and SetContent
 * read or replace one attachment's content. The static members take the buffer by ref so they can
 * create, copy or null it; Clone adds a reference to each handle, and Clear, Dispose, Remove and
 * the handle-clearing methods release them again.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  using System;
  using System.IO;
  using System.Diagnostics;

  using VALNOTEC.ProPricer.Model.General;
  using VALNOTEC.ProPricer.Data;
  using VALNOTEC.ProPricer.Data.Core;
  using VALNOTEC.ProPricer.Data.Core.DTO;
  using VALNOTEC.ProPricer.Model.General.Rules;
  using VALNOTEC.Core.Collections;

  /// <summary>
  /// This is a value type, so an entry read from the deque is a copy. A changed field only takes
  /// effect once the copy is written back at its index, as SetPrintable, SetContent and
  /// ClearLobHandles do.
  /// </summary>
  struct AttachmentBuffer : IEquatable<AttachmentBuffer>
  {
    internal EntityId Id;
    internal string FileName;
    internal bool Printable;
    internal LobHandle LobHandle;

    /// <summary>
    /// Compares all four fields, handle included, so two entries for the same attachment differ
    /// once its content handle has been replaced.
    /// </summary>
    public bool Equals(AttachmentBuffer other)
    {
      return Id == other.Id
        && FileName == other.FileName
        && Printable == other.Printable
        && LobHandle == other.LobHandle;
    }
  }

  [DebuggerDisplay("Count = {Count}")]
  class AttachmentCollectionBuffer
  {
		/// <summary>
		/// Left unset by the internal constructor; UpdateContent or the copy constructor assigns
		/// it.
		/// </summary>
		internal DequeBuffer<AttachmentBuffer> items;

    internal AttachmentCollectionBuffer()
    {
    }

    /// <summary>
    /// Clones only the deque, so the handles inside are shared with the source; the static Clone
    /// adds the extra references for them.
    /// </summary>
    AttachmentCollectionBuffer(AttachmentCollectionBuffer source)
    {
			items = (DequeBuffer<AttachmentBuffer>)source.items.Clone();
    }

    #region Properties

    internal int Count
    {
      get { return items.Count; }
    }

    internal AttachmentBuffer this[int index]
    {
      get { return items[index]; }
    }

    #endregion

    /// <summary>
    /// Linear search by entity Id; returns -1 when no entry matches.
    /// </summary>
    internal int IndexOf(EntityId id)
    {
      for (int i = 0; i < items.Count; ++i)
				if (items[i].Id == id)
          return i;

      return -1;
    }

    /// <summary>
    /// Matches file names ignoring case, so "Quote.PDF" finds an entry named "quote.pdf". A null or
    /// empty name returns -1 without searching.
    /// </summary>
    internal int IndexOf(string fileName)
    {
      if (string.IsNullOrEmpty(fileName) == false)
      {
        for (int i = 0; i < items.Count; ++i)
          if (items[i].FileName.Equals(fileName, StringComparison.OrdinalIgnoreCase))
            return i;
      }

      return -1;
    }

    internal void SetPrintable(int index, bool value)
    {
      AttachmentBuffer buffer = items[index];
      buffer.Printable = value;
      items[index] = buffer;
    }

    /// <summary>
    /// A temporary handle is read from the lob manager. Otherwise the data manager streams the
    /// content from the owner's LOB category. It is keyed by the handle's value when the handle is
    /// persistent and by the attachment's Id otherwise.
    /// </summary>
    internal Stream GetContent(ICoreAttachmentContainer owner, int index)
    {
      AttachmentBuffer item = items[index];

      if (item.LobHandle.IsTemporary)
        return owner.GetLobManager().GetContent(item.LobHandle);

      else
      {
        return owner.GetDataManager().GetStream(
          owner.LobCategory,
          item.LobHandle.IsPersistent ? (EntityId)item.LobHandle.Value : item.Id);
      }
    }

    /// <summary>
    /// The new handle is created before the old one is released, so if creating it from the stream
    /// throws, the entry keeps its previous content and reference.
    /// </summary>
    internal void SetContent(ICoreAttachmentContainer owner, int index, Stream value)
    {
      AttachmentBuffer item = items[index];

      LobStorageManager lobManager = owner.GetLobManager();
      LobHandle lobHandle = lobManager.Create(value);
      lobManager.Release(item.LobHandle);
      item.LobHandle = lobHandle;
      items[index] = item;
    }

    internal void Remove(IAttachmentContainer owner, int index)
    {
      Remove(index, owner.GetLobManager());
    }

    /// <summary>
    /// RemoveAt hands back the removed entry so that its handle's reference can be released.
    /// </summary>
    void Remove(int index, LobStorageManager lobManager)
    {
      lobManager.Release(items.RemoveAt(index).LobHandle);
    }

    #region Buffer Membership

    #region Clone

    /// <summary>
    /// Replaces the caller's reference with a private copy and adds one reference per handle, so
    /// the original and the copy each release their own reference later. A null buffer stays null.
    /// </summary>
    public static void Clone(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer)
    {
      if (buffer == null)
        return;

      buffer = new AttachmentCollectionBuffer(buffer);

      LobStorageManager lobManager = owner.GetLobManager();

      foreach (AttachmentBuffer item in buffer.items)
        lobManager.AddRef(item.LobHandle);
    }

    #endregion

    #region Dispose

    public static void Dispose(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer)
    {
      Clear(owner, ref buffer, true);
    }

    #endregion

    #region Clear

    public static void Clear(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer)
    {
      Clear(owner, ref buffer, false);
    }

    /// <summary>
    /// Releases one reference per entry handle, then sets the caller's reference to null; both
    /// Clear and Dispose end here.
    /// </summary>
    static void Clear(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer, bool disposing)
    {
      if (buffer == null)
        return;

      LobStorageManager lobManager = owner.GetLobManager();

      foreach (AttachmentBuffer item in buffer.items)
        lobManager.Release(item.LobHandle);

      buffer = null;
    }
    #endregion

    #region UnloadContent

    public static void UnloadContent(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer)
    {
      ClearLobHandles(owner, ref buffer, false);
    }

    #endregion

    #region ClearPersistent

    public static void ClearPeristent(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer)
    {
      ClearLobHandles(owner, ref buffer, true);
    }

    #endregion

    #region ClearLobHandles

    /// <summary>
    /// With persistentOnly false every non-null handle is released; with true only persistent ones
    /// are. Released entries keep their Id, file name and printable flag but are left with a null
    /// handle.
    /// </summary>
    static void ClearLobHandles(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer, bool persistentOnly)
    {
      if (buffer == null)
        return;

      LobStorageManager lobManager = owner.GetLobManager();

      for (int i = 0; i < buffer.items.Count; ++i)
      {
        AttachmentBuffer item = buffer.items[i];
        if (item.LobHandle != null && (persistentOnly == false || item.LobHandle.IsPersistent))
        {
          lobManager.Release(item.LobHandle);
          item.LobHandle = null;
          buffer.items[i] = item;
        }
      }
    }

    #endregion

    #region UpdateContent

    /// <summary>
    /// An empty source clears the buffer to null. Otherwise each source item is matched by Id
    /// against the old entries. A match whose source item has no handle keeps its old handle, which
    /// moves over without a new reference; a match with a new handle releases the old one. Matched
    /// entries leave oldItems, so the final loop releases only entries missing from the source.
    /// Example: old {A, B} and source {A without handle, C with local handle} give A with its old
    /// handle, C with an added reference, and B released.
    /// </summary>
    public static void UpdateContent(IAttachmentContainer owner, ref AttachmentCollectionBuffer buffer, AttachmentCollectionData source)
    {
      if (source.Items.Count == 0)
      {
        AttachmentCollectionBuffer.Clear(owner, ref buffer);
        return;
      }

      if (buffer == null)
        buffer = new AttachmentCollectionBuffer();

			var oldItems = buffer.items;
			buffer.items = new DequeBuffer<AttachmentBuffer>(source.Items.Count);
      LobStorageManager lobManager = owner.GetLobManager();

      foreach (AttachmentData item in source.Items)
      {
        AttachmentBuffer newItem = default(AttachmentBuffer);
        newItem.Id = item.Id;
        newItem.FileName = item.FileName;
        newItem.Printable = item.Printable;

        for (int i = 0; i < oldItems.Count; ++i)
        {
          AttachmentBuffer oldItem = oldItems[i];
          if (oldItem.Id == newItem.Id)
          {
            if (item.LobHandle.HasValue == false)
              newItem.LobHandle = oldItem.LobHandle;
            else
              lobManager.Release(oldItem.LobHandle);

            oldItems.RemoveAt(i);

            break;
          }
        }

				// Only a non-remote handle is stored and given a reference; an entry whose source
				// carries a remote handle ends up with no handle.
				if (item.LobHandle.HasValue && !item.LobHandle.IsRemote)
				{
					newItem.LobHandle = item.LobHandle;
					lobManager.AddRef(item.LobHandle);
				}

        buffer.items.Add(newItem);
      }

      foreach (AttachmentBuffer item in oldItems)
        lobManager.Release(item.LobHandle);
		}

    #endregion

    #region DataEquals

    /// <summary>
    /// Two null buffers count as equal and one null buffer never equals a non-null one; otherwise
    /// the deques' Equals decides.
    /// </summary>
    public static bool DataEquals(AttachmentCollectionBuffer x, AttachmentCollectionBuffer y)
    {
      return ReferenceEquals(x, y)
        || (x != null && y != null && x.items.Equals(y.items));
    }

    #endregion

		#region PushContent

		/// <summary>
		/// Fills data with one AttachmentData per current entry, plus a DeleteSet of Ids found only
		/// in originalBuffer. A handle is written only for entries that are new or whose handle
		/// differs from the original, so unchanged content is not sent again. Example: original {1,
		/// 2} and current {2, 3}, with 2 unchanged, give items 2 (no handle) and 3 (with handle)
		/// and DeleteSet {1}. With no original, every entry is sent with its handle and nothing is
		/// deleted.
		/// </summary>
		internal static void PushContent(
			IAttachmentContainer owner, AttachmentCollectionBuffer buffer, ref AttachmentCollectionData data, AttachmentCollectionBuffer originalBuffer)
		{
			if (buffer == null && originalBuffer == null)
				return;

			SetBuffer<EntityId> deleteSet = new SetBuffer<EntityId>();
			if (originalBuffer != null)
			{
				deleteSet = new SetBuffer<EntityId>(originalBuffer.items.Count);
				foreach (AttachmentBuffer item in originalBuffer.items)
				{
					deleteSet.Add(item.Id);
				}
			}

			if (buffer != null)
			{
				foreach (AttachmentBuffer item in buffer.items)
				{
					AttachmentData attachmentData = default(AttachmentData);
					attachmentData.Id = item.Id;
					attachmentData.FileName = item.FileName;
					attachmentData.Printable = item.Printable;
					bool lobHandleChanged;
					if (originalBuffer == null)
						lobHandleChanged = true;
					else
					{
						// The position found in deleteSet is used as an index into
						// originalBuffer.items, so the two must line up. This lookup runs before
						// any Id is removed from the set.
						int index = deleteSet.IndexOf(item.Id);
						if (index >= 0)
							lobHandleChanged = (originalBuffer.items[index].LobHandle != item.LobHandle);
						else
							lobHandleChanged = true;
					}

					if (lobHandleChanged)
					{
						attachmentData.LobHandle = item.LobHandle;
					}

					data.Items.Add(attachmentData);
				}
			}

			// Ids of entries still present are taken out, leaving only those dropped since the
			// original.
			if (originalBuffer != null)
			{
				if (buffer != null)
				{
					foreach (AttachmentBuffer item in buffer.items)
					{
						deleteSet.Remove(item.Id);
					}
				}

				foreach (EntityId id in deleteSet)
				{
					data.DeleteSet.Add(id);
				}
			} // if
		} // PushContent

		#endregion

		#endregion
  }
}
