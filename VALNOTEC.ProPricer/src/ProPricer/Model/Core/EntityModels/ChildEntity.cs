/*
 * Base types for child items held in a collection that belongs to a parent business object. The
 * first class keeps one item's buffer and edit context and reports a Master modification whenever
 * its buffer differs from the edit context's original buffer. The nested BMCollection builds or
 * refreshes its items from a DataContainer of TData records, and BMObject links each item to the
 * collection that created it. On refresh the collection takes out every current item, deleting it
 * or detaching it for reuse according to a subclass's content map, then adds items back in record
 * order. Undo commands are recorded only while the parent is replacing content.
 */
using System;
using System.Runtime.CompilerServices;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels;

/// <summary>
/// Subclasses supply the buffer comparison and the two copy directions between TData and the
/// buffer.
/// </summary>
public abstract class ChildEntity<TData, TDataBuffer, TEditContext> : VALNOTEC.ProPricer.Model.General.ChildEntity where TData : IDataUnit where TDataBuffer : BODataBuffer where TEditContext : BOEditContext<TDataBuffer>
{
	protected TDataBuffer dataBuffer;

	protected TEditContext editContext;

	protected abstract bool DataEquals(TDataBuffer x, TDataBuffer y);

	protected abstract void UpdateContent(TData source);

	protected abstract void PushContent(ref TData target);

	internal ChildEntity()
	{
	}

	/// <summary>
	/// After the copy, the buffer is marked as holding every supported flag, because the whole
	/// record was just read. A failure aborts initialization and rethrows.
	/// </summary>
	internal void Initialize(TData data)
	{
		BeginInitialize();
		try
		{
			UpdateContent(data);
			dataBuffer.DataFlags = SupportedDataFlags;
		}
		catch
		{
			AbortInitialize();
			throw;
		}
		EndInitialize();
	}

	/// <summary>
	/// Overwrites the buffer from the record and raises a change notification. The collection uses
	/// it for items it reuses on refresh.
	/// </summary>
	internal void Update(TData source)
	{
		UpdateContent(source);
		ContentChanged();
	}

	internal TDataBuffer DataBuffer => dataBuffer;

	protected sealed override BODataBuffer CreateDataBuffer()
	{
		return DefaultFactory<TDataBuffer>.CreateInstance();
	}

	protected sealed override BODataBuffer GetDataBuffer()
	{
		return dataBuffer;
	}

	protected sealed override void SetDataBuffer(BODataBuffer value)
	{
		dataBuffer = (TDataBuffer)value;
	}

	internal TEditContext EditContext => editContext;

	protected sealed override BOEditContext CreateEditContext()
	{
		return DefaultFactory<TEditContext>.CreateInstance();
	}

	protected sealed override BOEditContext GetEditContext()
	{
		return editContext;
	}

	protected sealed override void SetEditContext(BOEditContext value)
	{
		editContext = (TEditContext)value;
	}

	/// <summary>
	/// A child tracks a single Master flag, which is set whenever DataEquals finds the buffer
	/// differs from the original.
	/// </summary>
	protected sealed override void UpdateModificationFlags()
	{
		editContext.SetModificationFlags(CoreDataFlags.Master, !DataEquals(dataBuffer, editContext.OriginalDataBuffer));
	}

	/// <summary>
	/// PushContent takes the record by ref, so a value-type TData is filled in place.
	/// </summary>
	internal TData GetContent()
	{
		TData result = DefaultFactory<TData>.CreateInstance();
		PushContent(ref result);
		return result;
	}
}
public abstract class ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> where TParent : VALNOTEC.ProPricer.Model.General.IBusinessObject where TCollection : ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection where TObject : ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject where TData : IDataUnit where TDataBuffer : BODataBuffer where TEditContext : BOEditContext<TDataBuffer>
{
	[Serializable]
	public abstract class BMCollection : VALNOTEC.ProPricer.Model.General.BusinessObjectCollection<TObject>
	{
		private TParent parent;

		private protected BMCollection()
		{
		}

		private protected BMCollection(TParent parent)
			: this()
		{
			this.parent = parent;
		}

		/// <summary>
		/// With no content, the collection starts from an empty container.
		/// </summary>
		internal static void Initialize(ref TCollection collection, TParent parent)
		{
			Initialize(ref collection, parent, new DataContainer<TData>(0));
		}

		/// <summary>
		/// The caller's reference is assigned before loading, so code reached during the load
		/// already sees the new collection. On failure the reference is reset to default,
		/// initialization is aborted and the exception is rethrown. The Loaded state is set only on
		/// success.
		/// </summary>
		internal static void Initialize(ref TCollection collection, TParent parent, DataContainer<TData> content)
		{
			TCollection newCollection = DefaultFactory<TCollection>.CreateInstance();
			newCollection.parent = parent;
			newCollection.CoreInitializeItemStorage(content.Count);
			newCollection.OnPreInitialize();
			collection = newCollection;
			newCollection.BeginInitialize();
			try
			{
				newCollection.LoadContent(content);
			}
			catch
			{
				collection = default(TCollection);
				newCollection.AbortInitialize();
				throw;
			}
			newCollection.SetStateFlags(StateFlags.Loaded, newFlagValue: true);
			newCollection.EndInitialize();
		}

		/// <summary>
		/// Under the parent's synchronization scope, a null reference gets a newly built collection
		/// and an existing one is refreshed in place.
		/// </summary>
		internal static void InitializeOrUpdate(ref TCollection collection, TParent parent, DataContainer<TData> content)
		{
			using (Workspace.SynchronizationScope synchronizationScope = parent.OpenSynchronizationScope())
			{
				if (collection == null)
				{
					Initialize(ref collection, parent, content);
				}
				else
				{
					collection.UpdateContent(content);
				}
			}
		}

		public TParent Parent => parent;

		protected sealed override CoreObject GetParentObject()
		{
			return parent.Component;
		}

		public sealed override bool IsParentContent()
		{
			return true;
		}

		/// <summary>
		/// Besides the base checks, a change requires the parent component to have an active edit
		/// context.
		/// </summary>
		internal sealed override void EnsureCanModify()
		{
			base.EnsureCanModify();
			Parent.Component.EnsureStateCondition(Parent.Component.EditContext != null);
		}

		protected sealed override bool SupportsPartialContent()
		{
			return false;
		}

		internal sealed override bool CanUnloadContent()
		{
			return false;
		}

		internal sealed override void UnloadContent()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A hook for subclasses to rewrite the records before loading. Because the container is
		/// passed by ref, it can be replaced entirely.
		/// </summary>
		protected virtual void PreprocessContent(ref DataContainer<TData> content)
		{
		}

		private void LoadContent(DataContainer<TData> content)
		{
			// An empty container returns here, so PreprocessContent is never called for it.
			if (content.Count == 0)
			{
				return;
			}
			PreprocessContent(ref content);
			foreach (TData item in content.Items)
			{
				LoadItem(item);
			}
		}

		internal void UpdateContent(DataContainer<TData> content)
		{
			if (content.Count != 0)
			{
				PreprocessContent(ref content);
			}
			// Undo is recorded only while the parent is replacing content. A plain refresh records
			// nothing.
			bool isReplacing = parent.Component.StateIs(StateFlags.ContentReplacing);
			IUndoContext undoContext = (isReplacing ? parent.Component.ChildUndoContext : null);
			bool changed = false;
			SetStateFlags(StateFlags.Refreshing, newFlagValue: true);
			TObject[] contentMap = null;
			if (items.Count != 0)
			{
				// The map gives, for each record index, an existing item to reuse, or null. The
				// default leaves the map null, so every current item is deleted and every record
				// gets a new item.
				GetContentMap(content, ref contentMap);
				bool[] retained = null;
				if (contentMap != null)
				{
					retained = new bool[items.Count];
					foreach (TObject mappedItem in contentMap)
					{
						if ((object)mappedItem != null)
						{
							retained[mappedItem.index] = true;
						}
					}
				}
				// Walks backwards through the items. Items not reused are deleted (into the undo
				// context when there is one), reused ones are detached, and every index is reset
				// because the storage is then cleared. Example: with three items where the map
				// reuses items 0 and 2, item 1 is deleted and items 0 and 2 are detached.
				for (int index = items.Count - 1; index >= 0; index--)
				{
					TObject item = items[index];
					if (retained == null || !retained[index])
					{
						CoreDeleteItem(item, undoContext);
					}
					else
					{
						CoreDetachItem(item);
					}
					item.index = -1;
				}
				CoreClearItemStorage();
				changed = true;
			}
			// Rebuilds the collection in record order. A record with no mapped item becomes a new
			// item through LoadItem, which adds it. A reused item takes the record's content and
			// is then added.
			CoreEnsureMinItemStorageCapacity(content.Count);
			for (int j = 0; j < content.Count; j++)
			{
				TObject item = ((contentMap != null) ? contentMap[j] : default(TObject));
				bool isNew = (object)item == null;
				if (isNew)
				{
					item = LoadItem(content[j]);
				}
				UndoCommand undoCommand = null;
				if (undoContext != null)
				{
					// The same undo command is pushed both before and after the item changes, and
					// the item is pinned afterwards.
					undoCommand = (isNew ? item.GetUndoCreateCommand() : item.GetUndoUpdateCommand());
					undoContext.Push(undoCommand);
				}
				if (!isNew)
				{
					item.Update(content[j]);
					AddItem(item);
				}
				if (undoContext != null)
				{
					undoContext.Push(undoCommand);
					item.Pin();
				}
				changed = true;
			}
			SetStateFlags(StateFlags.Refreshing, newFlagValue: false);
			// Events are raised once, after Refreshing is cleared. Having any old item or any
			// record counts as a change, so an empty-to-empty refresh raises nothing.
			if (changed)
			{
				if (isReplacing)
				{
					ContentEdited(new BOCollectionEditEventArgs(BOCollectionEditAction.Replace, null));
				}
				ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Reset, null));
			}
		}

		protected virtual void GetContentMap(DataContainer<TData> content, ref TObject[] contentMap)
		{
		}

		protected sealed override TObject CreateItem()
		{
			// Every new item is linked to this collection before it is initialized.
			TObject item = DefaultFactory<TObject>.CreateInstance();
			item.PreInitialize((TCollection)this);
			return item;
		}

		public void Clear()
		{
			using (Workspace.SynchronizationScope synchronizationScope = this.OpenSynchronizationScope())
			{
				EnsureCanModify();
				// Clearing is refused while an item edit is in progress.
				EnsureStateCondition(!IsEditing());
				ClearCore();
			}
		}

		protected virtual void ClearCore()
		{
			// Events are raised only when CoreDeleteContent reports that something was removed.
			// The deletions go into the parent's child undo context.
			if (CoreDeleteContent(Parent.Component.ChildUndoContext))
			{
				ContentEdited(new BOCollectionEditEventArgs(BOCollectionEditAction.Clear, null));
				ContentChanged(new CoreCollectionChangedEventArgs(CoreCollectionChangeReason.Reset, null));
			}
		}

		/// <summary>
		/// If Initialize or AddItem throws, the item is disposed and the exception rethrown.
		/// </summary>
		private TObject LoadItem(TData data)
		{
			TObject item = CreateItem();
			try
			{
				item.Initialize(data);
				AddItem(item);
				return item;
			}
			catch
			{
				item.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns a snapshot of one record per item, in the current item order.
		/// </summary>
		internal DataContainer<TData> GetContent()
		{
			TData[] content = new TData[items.Count];
			for (int i = 0; i < content.Length; i++)
			{
				content[i] = items[i].GetContent();
			}
			return new DataContainer<TData>(content);
		}

		protected sealed override bool IsLockable()
		{
			return false;
		}

		/// <summary>
		/// The provider assigns a position to each item. A null reorder result means the order is
		/// unchanged, so no undo command or event follows.
		/// </summary>
		protected void UpdateItemOrder(Func<TObject, int> provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			using (Workspace.SynchronizationScope synchronizationScope = this.OpenSynchronizationScope())
			{
				EnsureCanModify();
				DemandModifyPermission(PermissionSet.Edit);
				EnsureStateCondition(!IsEditing());
				TObject[] reorderInfo = GetReorderInfo(provider);
				if (reorderInfo != null)
				{
					IUndoContext undoContext = Parent.Component.ChildUndoContext;
					undoContext?.Push(GetUndoReorderCommand());
					ReorderItems(reorderInfo);
					ContentEdited(new BOCollectionEditEventArgs(BOCollectionEditAction.Reorder, null));
				}
			}
		}
	}

	[Serializable]
	public abstract class BMObject : ChildEntity<TData, TDataBuffer, TEditContext>
	{
		protected TCollection parentCollection;

		internal BMObject()
		{
		}

		/// <summary>
		/// The parent collection is set before OnPreInitialize runs, so the hook can reach it.
		/// </summary>
		internal void PreInitialize(TCollection parentCollection)
		{
			this.parentCollection = parentCollection;
			OnPreInitialize();
		}

		public static VALNOTEC.ProPricer.Model.General.BODescriptor GetDescriptor()
		{
			return VALNOTEC.ProPricer.Model.General.BODescriptor.GetDescriptor<TObject>();
		}

		protected sealed override VALNOTEC.ProPricer.Model.General.BODescriptor GetComponentDescriptor()
		{
			return GetDescriptor();
		}

		public TCollection ParentCollection => parentCollection;

		protected sealed override CoreCollection GetParentCollection()
		{
			return parentCollection;
		}

		/// <summary>
		/// The parent is resolved through the collection, so an item with no collection has no
		/// parent.
		/// </summary>
		public TParent Parent => parentCollection.Parent;

		protected sealed override CoreObject GetParentObject()
		{
			return base.GetParentObject();
		}
	}

	internal ChildEntity()
	{
	}
}
