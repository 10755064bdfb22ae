/*
 * Base class for persisted business entities whose content moves as a TData record tagged with
 * data flags. Loading narrows the requested flags to SupportedDataFlags, pulls a record and copies
 * it into the data buffer through UpdateContent, then marks those flags present and refreshes
 * indexes. Saving goes the other way: PushContent fills a fresh TData from the buffer for the edit
 * context's modification flags, and the record is wrapped in a create, update or delete
 * Modification that is queued on a transaction. Import and external updates narrow the record's
 * flags for the load and restore the original flags afterwards. The second class binds the buffer
 * and edit context to concrete types.
 */
using System;
using System.Runtime.CompilerServices;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels;

/// <summary>
/// The base versions of PullContent and the three Get*Command factories throw
/// NotSupportedException, so an entity that does not override them cannot load by flags or be
/// saved.
/// </summary>
public abstract class BusinessEntity<TData> : VALNOTEC.ProPricer.Model.General.BusinessEntity where TData : CoreEntityData
{
	internal BusinessEntity()
	{
	}

	/// <summary>
	/// The id is copied from the record before the content is initialized.
	/// </summary>
	internal void Initialize(DataRecord<TData> content)
	{
		id = content.Id;
		Initialize(content.Data);
	}

	/// <summary>
	/// The entity is marked Persistent inside the Begin/End bracket. Any exception runs
	/// AbortInitialize and is rethrown, so EndInitialize is reached only on success.
	/// </summary>
	internal void Initialize(TData content)
	{
		BeginInitialize();
		try
		{
			SetStateFlags(StateFlags.Persistent, newFlagValue: true);
			OnInitialize(content);
		}
		catch
		{
			AbortInitialize();
			throw;
		}
		EndInitialize();
	}

	protected virtual void OnInitialize(TData content)
	{
		LoadContent(content);
	}

	/// <summary>
	/// Create and update both send only the content covered by the edit context's modification
	/// flags (see GetModifiedContent).
	/// </summary>
	protected override void PushCreateCommand(Transaction transaction)
	{
		PushCreateCommand(transaction, GetModifiedContent());
	}

	protected void PushCreateCommand(Transaction transaction, TData data)
	{
		PushModificationCommand(transaction, GetCreateCommand(data));
	}

	protected override void PushUpdateCommand(Transaction transaction)
	{
		PushUpdateCommand(transaction, GetModifiedContent());
	}

	internal void PushUpdateCommand(Transaction transaction, TData data)
	{
		PushModificationCommand(transaction, GetUpdateCommand(data));
	}

	protected override void PushDeleteCommand(Transaction transaction)
	{
		PushModificationCommand(transaction, GetDeleteCommand());
	}

	/// <summary>
	/// The command is queued together with this entity's component context.
	/// </summary>
	private void PushModificationCommand(Transaction transaction, Modification command)
	{
		transaction.Push(command, base.ComponentContext);
	}

	internal virtual Modification GetCreateCommand(TData data)
	{
		throw new NotSupportedException();
	}

	internal virtual Modification GetUpdateCommand(TData data)
	{
		throw new NotSupportedException();
	}

	internal virtual Modification GetDeleteCommand()
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Flags outside SupportedDataFlags are masked off before pulling. For example, a request for
	/// Master | AccessTags on an entity that supports only Master pulls just Master.
	/// </summary>
	protected sealed override void LoadContent(CoreDataFlags flags)
	{
		flags &= SupportedDataFlags;
		TData content = PullContent(flags);
		LoadContent(content);
	}

	protected virtual TData PullContent(CoreDataFlags flags)
	{
		throw new NotSupportedException();
	}

	internal void LoadContent(TData content)
	{
		UpdateContent(content);
		// The flags just loaded are marked as present in the buffer.
		DataBuffer.SetDataFlags(content.DataFlags & SupportedDataFlags, true);
		UpdateIndexes();
	}

	/// <summary>
	/// The save payload holds only the flags modified during editing. When the edit began as a
	/// copy, the source's id is added to the record.
	/// </summary>
	protected TData GetModifiedContent()
	{
		BOEditContext context = EditContext;
		TData result = GetContent((CoreDataFlags)context.ModificationFlags);
		if (context.CopySource != null)
		{
			result.CopySourceId = context.CopySource.Id;
		}
		return result;
	}

	/// <summary>
	/// DataFlags is set before PushContent so that every override can check which parts to fill.
	/// </summary>
	internal TData GetContent(CoreDataFlags flags)
	{
		TData result = DefaultFactory<TData>.CreateInstance();
		result.DataFlags = flags;
		PushContent(result);
		return result;
	}

	/// <summary>
	/// Reads the access tags when the data carries them; the rest of the content is read by the
	/// entity types.
	/// </summary>
	protected virtual void UpdateContent(TData source)
	{
		if (source.dataFlags[CoreDataFlags.AccessTags] && source is IAccessTagTargetData accessTagTargetData && DataBuffer is IAccessTagTargetDataBuffer accessTagTargetDataBuffer)
		{
			accessTagTargetDataBuffer.AccessTagSet = ParentWorkspace.GetAccessTagSet(accessTagTargetData.AccessTags);
		}
	}

	protected virtual void PushContent(TData target)
	{
		if (target.dataFlags[CoreDataFlags.AccessTags] && target is IAccessTagTargetData accessTagTargetData && DataBuffer is IAccessTagTargetDataBuffer accessTagTargetDataBuffer)
		{
			accessTagTargetData.AccessTags.Data = accessTagTargetDataBuffer.AccessTagSet.GetData();
		}
	}

	/// <summary>
	/// Any supported data not yet in the buffer is loaded first, so the exported record carries
	/// every supported flag.
	/// </summary>
	internal TData ExportContent()
	{
		using (Workspace.SynchronizationScope synchronizationScope = this.OpenSynchronizationScope())
		{
			EnsureDataIsAvailable(SupportedDataFlags);
			return GetContent(SupportedDataFlags);
		}
	}

	internal void ImportContent(TData data, CoreDataFlags excludeFlags = CoreDataFlags.None)
	{
		using Workspace.SynchronizationScope synchronizationScope = this.OpenSynchronizationScope();
		ImportContentCore(data, excludeFlags & SupportedDataFlags);
	}

	/// <summary>
	/// The record's flags are narrowed for UpdateContent. For example, if the data carries Master |
	/// AccessTags and AccessTags is excluded, only Master is read and the buffered access tags stay
	/// as they were. The finally block restores the flags and clears ContentReplacing even when
	/// UpdateContent throws.
	/// </summary>
	protected virtual void ImportContentCore(TData data, CoreDataFlags excludeFlags)
	{
		CoreDataFlags originalFlags = data.DataFlags;
		EnsureDataIsAvailable(SupportedDataFlags & ~excludeFlags);
		SetStateFlags(StateFlags.ContentReplacing, newFlagValue: true);
		try
		{
			data.DataFlags = originalFlags & ~excludeFlags;
			UpdateContent(data);
		}
		finally
		{
			data.DataFlags = originalFlags;
			SetStateFlags(StateFlags.ContentReplacing, newFlagValue: false);
		}
		// Validation is invalidated because the imported content may change its results.
		ValidationManager.Invalidate();
	}

	/// <summary>
	/// Only flags that are carried by the record, already held by the buffer and supported by the
	/// entity are applied. If the record has Master | AccessTags but the buffer holds only Master,
	/// then only Master is loaded and nothing new is fetched. With no overlap, nothing changes and
	/// no event is raised.
	/// </summary>
	internal virtual void ApplyExternalUpdate(TData data)
	{
		CoreDataFlags updatedFlags = data.DataFlags & DataBuffer.DataFlags & SupportedDataFlags;
		if (updatedFlags != 0)
		{
			CoreDataFlags originalFlags = data.DataFlags;
			data.DataFlags = updatedFlags;
			SetStateFlags(StateFlags.InExternalUpdate, newFlagValue: true);
			try
			{
				LoadContent(data);
			}
			finally
			{
				SetStateFlags(StateFlags.InExternalUpdate, newFlagValue: false);
				data.DataFlags = originalFlags;
			}
			// ContentChanged is raised after InExternalUpdate is cleared and the record's flags
			// are restored.
			ContentChanged();
		}
	}
}
/// <summary>
/// The setters cast to the concrete types, so a buffer or context of any other type throws
/// InvalidCastException.
/// </summary>
public abstract class BusinessEntity<TData, TDataBuffer, TEditContext> : BusinessEntity<TData> where TData : CoreEntityData where TDataBuffer : BODataBuffer where TEditContext : BOEditContext<TDataBuffer>
{
	protected TDataBuffer dataBuffer;

	protected TEditContext editContext;

	internal TDataBuffer DataBuffer => dataBuffer;

	protected override BODataBuffer CreateDataBuffer()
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

	protected override void SetEditContext(BOEditContext value)
	{
		editContext = (TEditContext)value;
	}

	protected BusinessEntity()
	{
	}
}
