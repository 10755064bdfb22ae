/*
 * Implements an abstract base for stored entities that saves and deletes through a transaction,
 * plus small value wrappers used by entity properties. On save, CoreEndEdit opens a transaction
 * and records it on the edit context. It then pushes the undo command, child undo commands and
 * edit locks, lets OnSave push the create or update command and child changes, logs the change and
 * commits. CoreDelete follows the same pattern under its own transaction. Auto-number and logging
 * behaviour is supplied through virtual hooks. BOPropertyAttribute pairs a value with a
 * fixed/dynamic flag, and BOPropertyValue<T> adds Empty, Missing and Any states, with the static
 * BOPropertyValue class converting other value shapes into it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using VALNOTEC.Core;
using Missing = VALNOTEC.Core.Missing;

using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	///   Represents an adjustable application entity with defined read/write access.
	/// </summary>
	/// <remarks>
	///   Provides basic functionality and data caching support.
	/// </remarks>
	public abstract class BusinessEntity : 
		BusinessObject,
		IIdProvider,
		IIdProvider<EntityId>
	{
		/// <summary>
		/// Backing field exposed read-only through Id; only this class and derived types can assign
		/// it.
		/// </summary>
		protected EntityId id;

		internal BusinessEntity() { }

		/// <summary>
		/// A Persistent flag reported by the base is cleared when a parent exists and is not
		/// persistent, so an entity under an unsaved parent never reads as persistent. The XOR only
		/// runs when the bit is known to be set, so it always clears and never sets it.
		/// </summary>
		internal override StateFlags GetStateFlags(StateFlags flags)
		{
			var result = base.GetStateFlags(flags);
			if ((result & StateFlags.Persistent) != 0 && Parent != null && !Parent.IsPersistent())
				result ^= StateFlags.Persistent;
			return result;
		}

		public EntityId Id => id;

		#region Data Management

		/// <summary>
		/// Marks the entity persistent, then finalizes reserved auto numbers by passing true to
		/// ClearAutoNumbers, before calling ManageContent.
		/// </summary>
		protected sealed override void CommitCreate()
		{
			SetStateFlags(StateFlags.Persistent, true);
			ClearAutoNumbers(true);
			ManageContent();
		}

		/// <summary>
		/// Called from PushSaveCommand, which picks create or update.
		/// </summary>
		protected abstract void PushCreateCommand(Transaction transaction);
		protected abstract void PushUpdateCommand(Transaction transaction);
		/// <summary>
		/// Called from the default OnDelete.
		/// </summary>
		protected abstract void PushDeleteCommand(Transaction transaction);
		/// <summary>
		/// Receives only the flags that EnsureDataIsAvailable found missing.
		/// </summary>
		protected abstract void LoadContent(CoreDataFlags flags);

		#endregion

		#region Child Transactions

		/// <summary>
		///   Returns existing or creates new transaction context to be used as a code generated property setter's parent.
		/// </summary>
		/// <returns>
		///   If <see cref="EditContext"/> does not provide existing context for child properties,
		///   base method is used to create a compatible one.
		///   Otherwise <see cref="EditContext"/> provides a transaction or a generic list of undo commands
		///   to be used as a parent context.
		///   
		///   In the case of undo commands list, it is created with <see cref="EditContext"/> being its provider.
		///   
		///   The resulting scenario for explicitly open transaction 
		///   is: EditContext(Transaction) -- Undo command -- Undo command -- Parent objects unchanged properties
		///   The resulting scenario for non-existent transaction
		///   is: EditContext(UndoCommandList) -- Child entities unchanged properties -- Parent objects unchanged properties
		///   The resulting scenario for non-existent transaction and new entity
		///   is: EditContext(UndoCommandList) -- Parent objects unchanged properties
		/// </returns>
		protected sealed override BOEditContext GetChildTransactionContext() => EditContext ?? base.GetChildTransactionContext();

		/// <summary>
		/// With an active transaction, a new entity whose transaction is managed by something other
		/// than this edit context gets no undo context; otherwise the transaction is used. Without
		/// a transaction, new entities get null and existing ones share one UndoCommandList,
		/// created lazily on the edit context so repeated calls return the same list. EditContext
		/// must be non-null here.
		/// </summary>
		internal sealed override IUndoContext ChildUndoContext
		{
			get
			{
				BOEditContext editContext = this.EditContext;
				Transaction transaction = editContext.ActiveTransaction;

				if (transaction != null)
					return IsNew() && transaction.Manager != editContext ? null : transaction;

				// No explicit transaction is being edited
				return IsNew() ? null
					: editContext.ChildUndoCommands ?? (editContext.ChildUndoCommands = new UndoCommandList());
			}
		}

		#endregion

		#region Commit

		/// <summary>
		/// Applies only to data buffers carrying access tags, and sets the AccessTags modification
		/// flag when the tag set differs (by !=) from the original buffer's. The original buffer
		/// must implement the same interface, or the cast throws.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			var newDataBuffer = DataBuffer as IAccessTagTargetDataBuffer;
			if (newDataBuffer != null)
				this.EditContext.SetModificationFlags(CoreDataFlags.AccessTags,
					newDataBuffer.AccessTagSet != ((IAccessTagTargetDataBuffer)this.EditContext.OriginalDataBuffer).AccessTagSet);
		}

		protected sealed override void CoreEndEdit()
		{
			BOEditContext editContext = this.EditContext;
			// The transaction is stored on the edit context so ChildUndoContext and OnSave see it,
			// and the finally block resets it on every path.
			Transaction transaction = editContext.ActiveTransaction = BeginTransaction();

			try
			{
				BOUndoCommand undoCommand = null;

				// An undo command exists only when some modification flag is set, so an edit that
				// touched nothing pushes none.
				if (editContext.ModificationFlags != CoreDataFlags.None)
				{
					undoCommand = GetUndoEditCommand();
					transaction.Push(undoCommand);
				}

				if (editContext.ChildUndoCommands != null)
					transaction.Push(editContext.ChildUndoCommands);

				if (editContext.Locks != null)
					transaction.Push(editContext.Locks);

				// OnSave runs with the edit context as the default edit scope, and the using block
				// closes the scope even when OnSave throws.
				using (EditClient.DefaultScope.Open(editContext))
					OnSave(transaction);

				// The same undo command is pushed a second time, so the commands added by OnSave
				// sit between its two pushes.
				if (undoCommand != null)
					transaction.Push(undoCommand);

				PushModificationLogEntry(transaction);

				transaction.Commit();

				// Without an undo command, the original buffer is no longer needed and is
				// disposed. Otherwise the entity is pinned unless the undo command has already
				// been released.
				if (undoCommand == null)
					editContext.DisposeOriginalDataBuffer();
				else if (!undoCommand.IsReleased)
					Pin();
			}
			catch
			{
				// A failed save disposes the uncommitted transaction and rethrows the original
				// exception.
				transaction.Dispose();
				throw;
			}
			finally
			{
				editContext.ActiveTransaction = null;
			}
		}

		/// <summary>
		/// Because both steps are protected, overrides can run code between pushing the save
		/// command and pushing the follow-up work.
		/// </summary>
		protected virtual void OnSave(Transaction transaction)
		{
			PushSaveCommand(transaction);
			OnSaveCommandPushed(transaction);
		}

		/// <summary>
		/// New entities push a create command. Existing entities push an update only when a
		/// modification flag is set, and push nothing otherwise.
		/// </summary>
		protected void PushSaveCommand([NotNull] Transaction transaction)
		{
			if (IsNew())
				PushCreateCommand(transaction);
			else if (EditContext.ModificationFlags != CoreDataFlags.None)
				PushUpdateCommand(transaction);
		}

		/// <summary>
		/// Auto numbers of a new entity are saved after its create command, and child modifications
		/// are pushed last.
		/// </summary>
		protected void OnSaveCommandPushed([NotNull] Transaction transaction)
		{
			if (IsNew())
			{
				SaveAutoNumbers(transaction);
			}

			BOEditContext editContext = EditContext;

			if (editContext.ChildModifications != null)
			{
				transaction.Push(editContext.ChildModifications);
			}
		}

		/// <summary>
		/// Any outcome other than Commit for a new entity releases its reserved auto numbers,
		/// passing false, before the base disposes the context.
		/// </summary>
		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			if (editResult != BOEditOperationResult.Commit && IsNew())
				ClearAutoNumbers(false);

			base.DisposeEditContext(editResult);
		}

		#endregion

		#region Undo

		/// <summary>
		/// Undoing a create releases auto numbers the same way an abandoned new edit does.
		/// </summary>
		protected override void OnUndoCreate() => ClearAutoNumbers(false);

		#endregion

		#region Delete

		/// <summary>
		/// The using block disposes the transaction on every path, including the early return for
		/// an already-deleted entity, which never commits. Locks are pushed before the deleted
		/// check, and EnsureIsNotUsed runs before any delete command is pushed. The undo command is
		/// pushed before and after OnDelete, bracketing the delete commands.
		/// </summary>
		protected sealed override void CoreDelete()
		{
			using (var transaction = BeginTransaction())
			{
				var locks = PutEditLock();
				if (locks != null)
					transaction.Push(locks, true);

				// attempt to delete an already deleted object results in non-error
				if (IsDeleted())
					return;

				EnsureIsNotUsed();

				var undoCommand = GetUndoDeleteCommand();
				transaction.Push(undoCommand);

				using (EditClient.DefaultScope.Open(EditClient.Current))
					OnDelete(transaction);

				transaction.Push(undoCommand);

				PushDeleteLogEntry(transaction);

				transaction.Commit();
			}
		}

		protected virtual void OnDelete(Transaction transaction) => PushDeleteCommand(transaction);

		#endregion

		#region Events

		/// <summary>
		/// Marks the entity deleted. It is disposed only when no local delete is in progress, as
		/// indicated by the Deleting state.
		/// </summary>
		internal virtual void ApplyExternalDelete()
		{
			this.SetStateFlags(StateFlags.Deleted, true);

			if (!this.StateIs(StateFlags.Deleting))
				this.Dispose();
		}

		#endregion

		#region Data Loading

		/// <summary>
		/// Flags are first masked to the supported set. (have ^ needed) &amp; needed keeps the
		/// needed bits not yet loaded: with Master loaded and Master|Detail needed, XOR gives
		/// Detail and the AND keeps Detail, so only Detail is loaded.
		/// </summary>
		internal override void EnsureDataIsAvailable(CoreDataFlags dataNeeded)
		{
			dataNeeded &= SupportedDataFlags;
			CoreDataFlags missingData = (DataBuffer.DataFlags ^ dataNeeded) & dataNeeded;
			if (missingData != CoreDataFlags.None)
				LoadContent(missingData);
		}

		#endregion

		#region Locks

		protected override bool IsLockable() => true;

		/// <summary>
		/// The lock is taken before the accessibility check. If the check throws, the lock is
		/// disposed and the exception rethrown; on success the edit context owns it, and
		/// CoreEndEdit later pushes it into the transaction.
		/// </summary>
		protected sealed override void EnsureEditLock()
		{
			LockSet locks = PutEditLock();
			try
			{
				EnsureIsAccessible();
				EditContext.Locks = locks;
			}
			catch
			{
				DisposeHelper.Dispose(ref locks);
				throw;
			}
		}

		/// <summary>
		/// New entities add their auto-number locks to the read request ahead of the base's
		/// additional locks.
		/// </summary>
		protected override void PutAdditionalReadLocks(ref LockRequest request)
		{
			if (IsNew())
				LockAutoNumbers(ref request);

			base.PutAdditionalReadLocks(ref request);
		}

		#endregion

		#region Auto Numbers

		/// <summary>
		/// Auto-number hooks do nothing by default. Lock is called from PutAdditionalReadLocks,
		/// Save from OnSaveCommandPushed, and Clear with true from CommitCreate or with false on
		/// abandon and undo.
		/// </summary>
		private protected virtual void LockAutoNumbers(ref LockRequest request) { }

		private protected virtual void ClearAutoNumbers(bool commit) { }

		private protected virtual void SaveAutoNumbers(Transaction transaction) { }

		#endregion

		#region Usage

		public bool SupportsUsageInfo() => ObjectUsageTargetDescriptor.IsUsageTarget(CoreComponentDescriptor.GetComponentType(this));

		/// <summary>
		/// New entities always report false; the accessibility check runs inside the
		/// synchronization scope.
		/// </summary>
		public bool CanGetUsageInfo()
		{
			if (!SupportsUsageInfo())
				return false;

			using (this.OpenSynchronizationScope())
				return IsUserAccessibleInternal() && !IsNew();
		}

		/// <summary>
		/// Throws through EnsureIsAccessible when the entity is not accessible, and returns null
		/// for new entities or types without usage support.
		/// </summary>
		public ObjectUsageInfo GetUsageInfo()
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();
				return GetUsageInfoInternal();
			}
		}

		/// <summary>
		/// Passes GetUsageInfo's result, which is null for new or unsupported entities, straight to
		/// AnyUsage.
		/// </summary>
		public bool IsUsed() => ObjectUsageInfo.AnyUsage(GetUsageInfo());

		internal ObjectUsageInfo GetUsageInfoInternal()
		{
			if (IsNew() || !SupportsUsageInfo())
				return null;

			return GetUsageInfoCore();
		}

		protected virtual ObjectUsageInfo GetUsageInfoCore() => new StandardObjectUsageInfo(this);

		/// <summary>
		/// CoreDelete calls this before pushing any delete command.
		/// </summary>
		internal virtual void EnsureIsNotUsed() => ObjectUsageInfo.EnsureNoUsage(GetUsageInfoInternal());

		#endregion

		#region Change Log

		/// <summary>
		/// The target is looked up by the runtime type, so derived types inherit logging without
		/// overriding.
		/// </summary>
		protected virtual ChangeLogTarget GetLogTarget() => EntityChangeLogDescriptor.FindTarget(GetType());

		protected bool GetLogger(out ChangeLogTarget target, out ChangeLog log) => GetLogger(target = GetLogTarget(), out log);

		/// <summary>
		/// A zero target means no logging. Otherwise logging requires both an enabled workspace log
		/// and a current client that allows it; every false result leaves log null.
		/// </summary>
		protected bool GetLogger(ChangeLogTarget target, out ChangeLog log)
		{
			if (target != 0)
			{
				log = ParentWorkspace.ChangeLog;
				if (log.IsEnabled && EditClient.Current.EnableLog())
					return true;
			}

			log = null;
			return false;
		}

		/// <summary>
		/// Folder items skip the generic Modify entry and are logged only when renamed or moved.
		/// </summary>
		protected virtual bool LogModifications() => !(this is IFolderItem);

		internal string GetLogName() => GetLogName(DataBuffer);

		internal LogLocation GetLogLocation() => GetLogLocation(DataBuffer);

		protected virtual string GetLogName(BODataBuffer source) => source.OwnerTitle;

		/// <summary>
		/// Buffers that are not folder items have no location. Folder items combine the parent
		/// library's proposal, null when there is no library, with the buffer's parent folder.
		/// </summary>
		private protected virtual LogLocation GetLogLocation(BODataBuffer source)
		{
			var folderItemDataBuffer = source as IFolderItemDataBuffer;
			if (folderItemDataBuffer == null)
				return LogLocation.None;

			return new LogLocation(ParentLibrary?.ParentProposal, folderItemDataBuffer.ParentFolder);
		}

		/// <summary>
		/// Cases are checked in order: a copy wins over create, create over modify, and modify over
		/// rename or move detection. A folder item both renamed and moved logs Move with NewName
		/// and NewLocation set. A rename alone logs Rename with NewLocation null, and an unchanged
		/// item logs nothing.
		/// </summary>
		protected virtual void PushModificationLogEntry(Transaction transaction)
		{
			ChangeLogTarget target;
			ChangeLog log;
			if (!GetLogger(out target, out log))
				return;

			string name = GetLogName();
			LogLocation location = GetLogLocation();
			BOEditContext editContext = EditContext;

			BusinessEntity copySource = editContext.CopySource;
			if (copySource != null)
			{
				log.AddEntry(transaction, new ChangeLogEntryData(ChangeLogProcess.Copy, target)
				{
					Name = copySource.GetLogName(),
					Location = (string)copySource.GetLogLocation(),
					NewName = name,
					NewLocation = (string)location
				});
				return;
			}

			if (IsNew())
			{
				log.AddEntry(transaction, new ChangeLogEntryData(ChangeLogProcess.Create, target)
				{
					Name = name,
					Location = (string)location
				});
				return;
			}

			if (LogModifications())
			{
				log.AddEntry(transaction, new ChangeLogEntryData(ChangeLogProcess.Modify, target)
				{
					Name = name,
					Location = (string)location
				});
				return;
			}

			BODataBuffer originalDataBuffer = editContext.OriginalDataBuffer;
			string originalName = GetLogName(originalDataBuffer);
			LogLocation originalLocation = GetLogLocation(originalDataBuffer);

			bool renamed = originalName != name;
			// Moves are detected by reference identity of the location source, not by comparing
			// location text.
			bool moved = !ReferenceEquals(originalLocation.Source, location.Source);
			if (!renamed && !moved)
				return;

			log.AddEntry(transaction, new ChangeLogEntryData(moved ? ChangeLogProcess.Move : ChangeLogProcess.Rename, target)
			{
				Name = originalName,
				Location = (string)originalLocation,
				NewName = renamed ? name : null,
				NewLocation = moved ? location.Text : null
			});
		}

		protected virtual void PushDeleteLogEntry(Transaction transaction)
		{
			ChangeLogTarget target;
			ChangeLog log;
			if (!GetLogger(out target, out log))
				return;

			log.AddEntry(transaction, new ChangeLogEntryData(GetDeleteLogAction(), target)
			{
				Name = GetLogName(),
				Location = (string)GetLogLocation()
			});
		}

		/// <summary>
		/// Deletion is logged as DeleteArchived whenever the current client provides a
		/// DeleteArchivedOperation service.
		/// </summary>
		protected ChangeLogProcess GetDeleteLogAction() =>
			EditClient.Current.GetService<DeleteArchivedOperation>() == null ? ChangeLogProcess.Delete : ChangeLogProcess.DeleteArchived;

		#endregion

		/// <summary>
		/// Flag constants shared by entity types; derived types can declare a nested subclass
		/// adding their own CoreDataFlags constants. All equals Master at this level.
		/// </summary>
		internal abstract class DataFlags
		{
			internal const CoreDataFlags None = CoreDataFlags.None;
			internal const CoreDataFlags Master = CoreDataFlags.Master; // default value for each entity
			internal const CoreDataFlags Detail = CoreDataFlags.Detail;
			internal const CoreDataFlags All = CoreDataFlags.Master;

			/// <summary>
			/// Walks from the entity type up its bases and takes the first nested type assignable
			/// to DataFlags found, or null if none. It then climbs that type's bases to the first
			/// one that declares a static CoreDataFlags field. Without FlattenHierarchy, GetFields
			/// returns only fields declared on each type.
			/// </summary>
			internal static Type GetType(Type entityType)
			{
				Type result = null;
				for (Type type = entityType; type != null; type = type.BaseType)
				{
					foreach (var nestedType in type.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
						if (typeof(DataFlags).IsAssignableFrom(nestedType))
						{
							result = nestedType;
							break;
						}

					if (result != null)
						break;
				}

				while (result != null)
				{
					bool declaresFlags = false;
					foreach (var field in result.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
						if (field.FieldType == typeof(CoreDataFlags))
						{
							declaresFlags = true;
							break;
						}

					if (declaresFlags)
						break;

					result = result.BaseType;
				}

				return result;
			}

			/// <summary>
			/// DeclaredOnly means the given type must declare its own All field; otherwise GetField
			/// returns null and GetValue throws.
			/// </summary>
			public static CoreDataFlags GetAll(Type dataFlagsType) =>
				(CoreDataFlags)dataFlagsType.GetField(nameof(All), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).GetValue(null);

			/// <summary>
			/// Collects names of single-bit static CoreDataFlags fields, most derived type first,
			/// into one slot per bit of an int (32 slots). A slot is filled only while empty, so a
			/// derived name hides a base name for the same bit. Zero or multi-bit values are
			/// skipped. Names are joined with "+" in ascending bit order.
			/// </summary>
			public static string ToString(Type dataFlagsType)
			{
				const int capacity = sizeof(int) * 8;
				var flagNames = new string[capacity];

				for (Type type = dataFlagsType; type != null; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
						if (field.FieldType == typeof(CoreDataFlags))
						{
							CoreDataFlags value = (CoreDataFlags)field.GetValue(null);
							if (MathUtils.BitCount((int)value) == 1)
							{
								int index = MathUtils.LastBitIndex((int)value);
								if (flagNames[index] == null)
									flagNames[index] = field.Name;
							}
						}

				var sb = new System.Text.StringBuilder();
				for (int i = 0, j= 0; i < flagNames.Length; i++)
					if (flagNames[i] != null)
					{
						if (j != 0)
							sb.Append("+");
						sb.Append(flagNames[i]);
						j++;
					}

				return sb.ToString();
			}
		}
	}

	#region BOPropertyAttribute

	/// <summary>
	/// Because the flag is stored inverted, a default-constructed instance is fixed, and an
	/// implicit conversion from TValue also yields a fixed attribute.
	/// </summary>
	[DebuggerDisplay("Value: {Value} {IsFixed ? \"Fixed\" : \"Dynamic\"}")]
	[DebuggerStepThrough]
	public struct BOPropertyAttribute<TValue>
	{
		TValue value;
		bool isDynamic; // value cannot be defined as bool? because of Nullable<> support enclosing code generator

		internal BOPropertyAttribute(TValue value) : this(value, true) { }
		internal BOPropertyAttribute(TValue value, bool isFixed)
		{
			this.value = value;
			this.isDynamic = !isFixed;
		}

		public bool IsFixed => !isDynamic;

		public TValue Value => value;

		/// <summary>
		/// Both methods return a copy and leave this instance unchanged.
		/// </summary>
		public BOPropertyAttribute<TValue> ToFixed() => new BOPropertyAttribute<TValue>(value, true);

		public BOPropertyAttribute<TValue> ToDynamic() => new BOPropertyAttribute<TValue>(value, false);

		public static implicit operator TValue(BOPropertyAttribute<TValue> x) => x.Value;

		public static implicit operator BOPropertyAttribute<TValue>(TValue x) => new BOPropertyAttribute<TValue>(x);
	}

	[DebuggerStepThrough]
	public static class BOPropertyAttribute
	{
		public static BOPropertyAttribute<T> Create<T>(T value, bool isFixed) => new BOPropertyAttribute<T>(value, isFixed);

		public static BOPropertyAttribute<T> Fixed<T>(T value) => new BOPropertyAttribute<T>(value, true);

		public static BOPropertyAttribute<T> Dynamic<T>(T value) => new BOPropertyAttribute<T>(value, false);
	}

	#endregion

	#region BOPropertyValue

	/// <summary>
	///   Defines a business object property with some specific features related to the default property object.
	/// </summary>
	/// <remarks>
	///   This class has no obvious advantages over default property objects with value equals to null.
	///   However, the common features with alternate value states and attribute collection allow to construct
	///   two or more parallel class hierarchies with essentially the closure of operations over properties.
	/// </remarks>
	[DebuggerStepThrough]
	public struct BOPropertyValue<T> : IBOPropertyValue, IEquatable<BOPropertyValue<T>>
	{
		/// <summary>
		/// Created lazily by Attributes and carried across the Convert methods.
		/// </summary>
		BOPropertyValueAttributeCollection attributes;
		BOPropertyValueType type; // Null for compatibility with standard HasValue/Value pattern of Nullable
		T value;

		#region Constructors

		public BOPropertyValue(T value) : this(value, null) { }

		/// <summary>
		/// null, or an empty string for string types, becomes Empty; anything else becomes Value.
		/// For non-nullable value types nothing is empty, so 0 for int is a Value.
		/// </summary>
		BOPropertyValue(T value, BOPropertyValueAttributeCollection attributes) : this(IsEmptyValue(value) ? BOPropertyValueType.Empty : BOPropertyValueType.Value, value, attributes) { }

		BOPropertyValue(BOPropertyValueType type, T value, BOPropertyValueAttributeCollection attributes)
		{
			this.type = type;
			this.value = value;
			this.attributes = attributes;
		}

		#endregion

		#region Properties

		public BOPropertyValueType Type => type;

		public bool IsEmpty => type == BOPropertyValueType.Empty || type == BOPropertyValueType.Missing;

		public bool IsMissing => type == BOPropertyValueType.Missing;
		public bool IsAny => type == BOPropertyValueType.Any;

		public bool HasValue => type == BOPropertyValueType.Value;

		#endregion

		#region Value pattern

		/// <summary>
		/// Outside the Value state, reference and nullable types return the empty value ("" for
		/// string, null otherwise) unless the state is Any. Value types always throw: the Value of
		/// BOPropertyValue&lt;int&gt;.Empty throws, while the Value of
		/// BOPropertyValue&lt;string&gt;.Empty is "".
		/// </summary>
		public T Value
		{
			get
			{
				if (HasValue)
					return value;

				if (!IsAny && default(T) == null)
					return emptyValue;
					
				throw new InvalidOperationException("Value is undefined.");
			}
		}

		/// <summary>
		/// For strings without a value this returns "". Otherwise it returns the stored field,
		/// which every non-Value state sets to the empty value.
		/// </summary>
		public T GetValueOrDefault()
		{
			return isStringType && !HasValue ? emptyValue : this.value;
		}

		public T GetValueOrDefault(T defaultValue)
		{
			return HasValue ? value : defaultValue;
		}

		#endregion

		#region IBOPropertyValue

		/// <summary>
		/// Any maps to the boxed FilterValue&lt;T&gt;.Any, and Empty and Missing map to "" for
		/// strings or null otherwise.
		/// </summary>
		public object ToObject()
		{
			if (HasValue)
				return value;

			if (IsAny)
				return FilterValue<T>.Any;

			if (isStringType)
				return emptyValue;

			return null;
		}

		#endregion

		#region Convertors

		/// <summary>
		/// Each convertor replaces the whole struct but keeps the attributes; ConvertTo
		/// reclassifies the value, so ConvertTo("") yields Empty.
		/// </summary>
		public void ConvertTo(T value) => this = new BOPropertyValue<T>(value, this.attributes);

		public void ConvertToEmpty() => this = new BOPropertyValue<T>(BOPropertyValueType.Empty, emptyValue, this.attributes);

		public void ConvertToMissing() => this = new BOPropertyValue<T>(BOPropertyValueType.Missing, emptyValue, this.attributes);

		public void ConvertToAny() => this = new BOPropertyValue<T>(BOPropertyValueType.Any, emptyValue, this.attributes);

		#endregion

		#region Attributes

		/// <summary>
		/// Being a struct, a collection created here is stored only in the instance the getter ran
		/// on, and copies taken earlier do not see it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public BOPropertyValueAttributeCollection Attributes => attributes ?? (attributes = new BOPropertyValueAttributeCollection());

		/// <summary>
		/// Returns the shared Default collection without allocating when none exists.
		/// </summary>
		internal BOPropertyValueAttributeCollection GetAttributes() => attributes ?? BOPropertyValueAttributeCollection.Default;

		#endregion

		#region Standard

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Type IBOPropertyValue.ValueType => typeof(T);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		object IBOPropertyValue.Value => ToObject();

		public override string ToString()
		{
			if (HasValue)
				return value.ToString();

			if (IsAny)
				return VALNOTEC.Core.Any.Value.ToString();

			return isStringType ? string.Empty : null;
		}

		/// <summary>
		/// All non-Value states of one kind hash alike, matching Equals, which ignores stored
		/// values outside the Value state.
		/// </summary>
		public override int GetHashCode()
		{
			if (HasValue)
				return value.GetHashCode();

			if (IsAny)
				return VALNOTEC.Core.Any.Value.GetHashCode();

			return isStringType ? string.Empty.GetHashCode() : 0;
		}

		public override bool Equals(object obj) => obj is BOPropertyValue<T> && Equals((BOPropertyValue<T>)obj);

		public bool Equals(BOPropertyValue<T> other) => Equals(other, EqualityComparer<T>.Default);

		/// <summary>
		/// The states must match, and values are compared only in the Value state; attributes are
		/// ignored.
		/// </summary>
		public bool Equals(BOPropertyValue<T> other, IEqualityComparer<T> comparer) => type == other.type && (!HasValue || comparer.Equals(value, other.value));

		public static bool operator ==(BOPropertyValue<T> x, BOPropertyValue<T> y) => x.Equals(y);

		public static bool operator !=(BOPropertyValue<T> x, BOPropertyValue<T> y) => !x.Equals(y);

		#endregion

		#region Convention

		public static implicit operator BOPropertyValue<T>(T value) => BOPropertyValue.ToPropertyValue(value);
		public static explicit operator T(BOPropertyValue<T> value) => value.Value;
		
		public static implicit operator BOPropertyValue<T>(Null value) => Empty;
		public static implicit operator BOPropertyValue<T>(VALNOTEC.Core.Missing value) => Missing;
		public static implicit operator BOPropertyValue<T>(Any value) => Any;
		public static implicit operator BOPropertyValue<T>(Optional<T> value) => BOPropertyValue.ToPropertyValue(value);
		public static implicit operator BOPropertyValue<T>(FilterValue<T>? value) => BOPropertyValue.ToPropertyValue(value);
		public static implicit operator BOPropertyValue<T>(FilterValue<T> value) => BOPropertyValue.ToPropertyValue(value);

		/// <summary>
		/// Empty and Missing both become null, and Any becomes the Any filter value.
		/// </summary>
		public FilterValue<T>? ToFilterValue()
		{
			if (IsEmpty)
				return null;

			if (IsAny)
				return FilterValue<T>.Any;

			return new FilterValue<T>(Value);
		}

		/// <summary>
		/// A non-U value makes the cast throw InvalidCastException. Attributes are kept only in the
		/// Value state, and a null U converts to Empty through the classifying constructor.
		/// </summary>
		public BOPropertyValue<U> To<U>()
			where U: class
		{
			switch(Type)
			{
				case BOPropertyValueType.Any:
					return BOPropertyValue<U>.Any;

				case BOPropertyValueType.Missing:
					return BOPropertyValue<U>.Missing;

				case BOPropertyValueType.Empty:
					return BOPropertyValue<U>.Empty;

				case BOPropertyValueType.Value:
					return new BOPropertyValue<U>((U)(object)Value, this.attributes);

				default:
					throw new NotSupportedException();
			}
		}

		#endregion

		#region Convenience

		/// <summary>
		/// Each access builds a new instance without attributes.
		/// </summary>
		public static BOPropertyValue<T> Empty => new BOPropertyValue<T>(BOPropertyValueType.Empty, emptyValue, null);
		public static BOPropertyValue<T> Missing => new BOPropertyValue<T>(BOPropertyValueType.Missing, emptyValue, null);
		public static BOPropertyValue<T> Any => new BOPropertyValue<T>(BOPropertyValueType.Any, emptyValue, null);

		#endregion

		#region Data

		/// <summary>
		/// Statics are evaluated once per closed type T.
		/// </summary>
		static readonly bool isStringType = typeof(T) == typeof(string);
		static readonly T emptyValue = isStringType ? (T)(object)string.Empty : default(T);

		/// <summary>
		/// Value types are never empty; strings are empty when null or "", and other nullable types
		/// when null.
		/// </summary>
		static bool IsEmptyValue(T value) =>
			default(T) == null && (!isStringType ? value == null : string.IsNullOrEmpty((string)(object)value));

		#endregion
	}

	/// <summary>
	///   Provides specialized conversion methods.
	/// </summary>
	[DebuggerStepThrough]
	public static class BOPropertyValue
	{
		#region Nullables

		public static BOPropertyValue<T> ToPropertyValue<T>(this T value) => new BOPropertyValue<T>(value);
		/// <summary>
		/// A value equal to the substitute becomes Empty: ToPropertyValue(0, 0) is Empty, while
		/// ToPropertyValue(5, 0) holds 5.
		/// </summary>
		public static BOPropertyValue<T> ToPropertyValue<T>(this T value, T emptySubstritute) where T: struct, IEquatable<T> => value.Equals(emptySubstritute) ? (BOPropertyValue<T>)Null.Value : value;

		public static BOPropertyValue<T> ToPropertyValue<T>(this T? value) where T: struct => value.HasValue ? value.Value : (BOPropertyValue<T>)Null.Value;

		/// <summary>
		/// An Optional without a value maps to Missing rather than Empty.
		/// </summary>
		public static BOPropertyValue<T> ToPropertyValue<T>(this Optional<T> value) => value.HasValue ? value.Value : (BOPropertyValue<T>)Missing.Value;

		/// <summary>
		/// A null filter maps to Empty.
		/// </summary>
		public static BOPropertyValue<T> ToPropertyValue<T>(this FilterValue<T>? value) => value.HasValue ? ToPropertyValue<T>(value.Value) : Null.Value;
		public static BOPropertyValue<T> ToPropertyValue<T>(this FilterValue<T> value) => value.IsAny ? (BOPropertyValue<T>)Any.Value : value.Value;
		
		#region IBOPropertyValue

		// Projection to most specific type actually used in the original query
		public static BOPropertyValue<T> ToPropertyValue<T>(this object value) => value.ToPropertyValue<T, object>(null, null);
		/// <summary>
		/// Sentinels are checked first: null or Null becomes Empty, and Missing and Any map to
		/// their states. Optional and FilterValue are then converted through their own rules. Other
		/// values are cast to T when they are T or no converter is given, so the one-argument
		/// overload throws InvalidCastException for a non-T value.
		/// </summary>
		public static BOPropertyValue<T> ToPropertyValue<T, TContext>(this object value, TContext context, Func<object, TContext, T> converter)
		{
			if (value == null || value == Null.Value)
				return Null.Value;

			if (value == Missing.Value)
				return Missing.Value;

			if (value == Any.Value)
				return Any.Value;

			if (value is Optional<T>)
			{
				var vvalue = (Optional<T>)value;
				return vvalue;
			}

			if (value is FilterValue<T>)
			{
				var vvalue = (FilterValue<T>)value;
				return vvalue;
			}

			return (value is T || converter == null) ? (T)value : converter(value, context);
		}

		#endregion

		/// <summary>
		/// Empty and Missing give null. Any on a value type throws, because Value is undefined in
		/// that state.
		/// </summary>
		public static T? ToNullable<T>(this BOPropertyValue<T> value) where T: struct => value.IsEmpty ? (T?)null : value.Value;

		#endregion
	}

	#endregion
}
