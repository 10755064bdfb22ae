using System;
using System.Globalization;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Replication;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
	/// <summary>
	/// Copies the entities of one kind from their parent in the source library to the corresponding
	/// parent in the target library. Each source entity is processed at most once per run: it is
	/// matched against the target (by FindCorresponding), the duplicate option decides whether the
	/// match is skipped, overwritten or a copy is added under a new name, and the outcome is kept
	/// so that later references to the source resolve to the same target.
	/// </summary>
	/// <typeparam name="TParent">The parent (container) type of the entity.</typeparam>
	/// <typeparam name="TObject">The replicated entity type.</typeparam>
	internal abstract class LibraryEntityReplicator<TParent, TObject> :
		LibraryReplicationService, IChildLibraryReplicationService<TParent>, IEntityLogParentProvider
		where TParent : class, IBusinessObject
		where TObject : BusinessEntity
	{
		private static readonly IMapper<TObject, EntityId> IdMapper = Mappers.Select((TObject source) => source.Id);

		/// <summary>
		/// Processed source entities in processing order; targetInfo holds the outcome for each at
		/// the same index.
		/// </summary>
		internal KeyedSetBuffer<EntityId, TObject> sourceSet = new KeyedSetBuffer<EntityId, TObject>(IdMapper);
		internal DequeBuffer<TargetInfo> targetInfo = new DequeBuffer<TargetInfo>(0);

		private EntityLogContainer logContainer;

		/// <summary>
		/// The target parent of the item being imported, for the duplicate name checks of
		/// ResolveNewName.
		/// </summary>
		private TParent importParent;

		internal struct TargetInfo
		{
			public TObject Target;
			public DuplicateAction Action;
		}

		#region Settings of the running replicator

		protected LibraryReplicationFilterSet Filters => Replicator.Filters;
		protected LibraryReplicationDuplicateOptionSet DuplicateOptions => Replicator.DuplicateOptions;
		protected ParentFolderOverrideCallbackSet ParentFolderOverride => Replicator.ParentFolderOverrides;

		protected virtual Func<TObject, bool> GetFilter() => null;
		protected virtual DuplicateOptionCallback<TObject> GetDuplicateOptionCallback() => null;
		protected virtual NamePromptCallback<TObject> GetNamePromptCallback() => null;
		protected virtual ParentFolderOverrideCallback<TObject> GetParentFolderOverrideCallbackCore() => null;

		protected ParentFolderOverrideCallback<TObject> GetParentFolderOverrideCallback() => GetParentFolderOverrideCallbackCore();

		#endregion

		#region Entity specifics

		protected abstract IBusinessObjectCollection<TObject> GetCollection(TParent parent);
		protected abstract BOManager<TObject> GetManager(LibraryEntityManager container);
		protected abstract TParent ResolveParent(TParent source);
		protected abstract IBusinessObject FindTarget(TObject source, TParent targetParent);
		protected abstract void ImportContent(TObject source, TObject target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator);

		protected virtual TParent GetParent(TObject item) => (TParent)(object)item.Parent;

		protected virtual IBusinessObject FindCorresponding(TObject source, TParent targetParent) => FindTarget(source, targetParent);

		protected virtual TObject FindAlternative(TObject source, TParent targetParent, out bool isCompatible, bool forSkip)
		{
			isCompatible = false;
			return null;
		}

		protected virtual TObject AddNew(TObject source, TParent targetParent) => GetCollection(targetParent).AddNew();

		protected virtual bool IsCompatible(TObject source, TObject target, bool forSkip) => true;

		protected virtual bool CanSkip(TObject source, TObject target, out bool isCompatible)
		{
			isCompatible = IsCompatible(source, target, true);
			return isCompatible;
		}

		protected virtual bool CanOverwrite(TObject source, TObject target, out bool isCompatible)
		{
			isCompatible = IsCompatible(source, target, false);
			return isCompatible;
		}

		protected virtual void OnSkip(TObject source, TObject target, bool isCompatible) { }
		protected virtual void OnOverwrite(TObject source, TObject target, bool isCompatible) { }

		/// <summary>
		/// Whether the entity is part of its parent's content, so it goes wherever the parent goes.
		/// </summary>
		protected virtual bool IsParentContent() => false;

		protected virtual bool RequiresNewName(TObject source, TParent targetParent) => false;

		protected virtual bool IsDuplicateName(string name, TObject source, TParent parent) => false;

		protected virtual int GetNameMaxLength(TObject item) => int.MaxValue;

		protected virtual string GetItemIdentification(TObject item) => GetName(item);

		protected bool IsUsed(TObject item) => item.IsPersistent() && item.IsUsed();

		#endregion

		#region Selection and processing

		/// <summary>
		/// A filter names the entities that are not replicated, and only while filtering is switched
		/// on. An entity kind without a filter is always selected.
		/// </summary>
		public virtual bool IsSelected(TObject source)
		{
			var filter = GetFilter();
			return filter == null || !Filters.Enabled || !filter(source);
		}

		protected virtual bool ShouldProcessItems(TParent sourceParent, TParent targetParent, bool userSelected) => userSelected || IsParentContent();

		protected virtual bool ShouldProcessSkippedParentItems() => true;

		protected virtual void OnBeginProcessItems(TParent sourceParent) { }

		public void Execute(TParent sourceParent, TParent targetParent, bool userSelected, bool skipped)
		{
			if (skipped && !ShouldProcessSkippedParentItems())
				return;
			if (!ShouldProcessItems(sourceParent, targetParent, userSelected))
				return;
			OnBeginProcessItems(sourceParent);
			ProcessItems(sourceParent, targetParent, userSelected);
		}

		protected virtual void ProcessItems(TParent sourceParent, TParent targetParent, bool userSelected)
		{
			var collection = GetCollection(sourceParent);
			if (collection == null)
				return;
			foreach (var item in collection.Items())
			{
				if (IsSelected(item))
					ProcessItem(item, targetParent, userSelected, false);
			}
		}

		/// <summary>
		/// Replicates one source entity and returns its target. An entity already processed in this
		/// run returns the target found then.
		/// </summary>
		protected virtual TObject ProcessItem(TObject source, TParent targetParent, bool userSelected, bool resolved)
		{
			if (TryGetTarget(source, out var processed))
				return processed;

			var duplicate = FindCorresponding(source, targetParent);

			// Finding the match can resolve other entities that come back to this one.
			if (TryGetTarget(source, out processed))
				return processed;

			var target = duplicate as TObject;
			var action = DuplicateAction.None;
			var isCompatible = true;

			if (RequiresNewName(source, targetParent))
				action = DuplicateAction.AutoAddWidthNewName;
			else if (duplicate != null)
			{
				// An entity only referenced by what is replicated maps onto a compatible match
				// without asking.
				var option = resolved && !userSelected && target != null && CanSkip(source, target, out isCompatible) ?
					DuplicateOption.Skip :
					GetDuplicateOption(source, target, duplicate);

				switch (option)
				{
					case DuplicateOption.Skip:
						action = SelectExisting(source, targetParent, ref target, true, out isCompatible);
						break;
					case DuplicateOption.Overwrite:
						action = SelectExisting(source, targetParent, ref target, false, out isCompatible);
						break;
					case DuplicateOption.AddWithNewName:
						action = DuplicateAction.AddWithNewName;
						break;
					default:
						action = DuplicateAction.AutoAddWidthNewName;
						break;
				}
			}

			if (action.IsSkip())
			{
				Add(source, target, action);
				OnSkip(source, target, isCompatible);
			}
			else
			{
				if (!action.IsOverwrite())
					target = AddNew(source, targetParent);
				Add(source, target, action);
				Import(source, target, targetParent, action, isCompatible, duplicate);
			}

			LogAction(source, target, action);
			ProcessSubItems(source, target, userSelected, action.IsSkip());
			return target;
		}

		/// <summary>
		/// Chooses the match itself or, when it can't be skipped or overwritten, an alternative. With
		/// neither the entity is added under a generated name.
		/// </summary>
		private DuplicateAction SelectExisting(TObject source, TParent targetParent, ref TObject target, bool forSkip, out bool isCompatible)
		{
			isCompatible = false;
			if (target != null && (forSkip ? CanSkip(source, target, out isCompatible) : CanOverwrite(source, target, out isCompatible)))
				return forSkip ? DuplicateAction.Skip : DuplicateAction.Overwrite;

			var alternative = FindAlternative(source, targetParent, out isCompatible, forSkip);
			if (alternative != null && !IsAssigned(alternative))
			{
				target = alternative;
				return forSkip ? DuplicateAction.SkipToAlternative : DuplicateAction.OverwriteAlternative;
			}

			target = null;
			return DuplicateAction.AutoAddWidthNewName;
		}

		private void Import(TObject source, TObject target, TParent targetParent, DuplicateAction action, bool isCompatible, IBusinessObject duplicate)
		{
			var outerParent = importParent;
			importParent = targetParent;
			try
			{
				BeginImport(source, target);
				var commit = false;
				try
				{
					if (action.IsOverwrite())
						OnOverwrite(source, target, isCompatible);
					ImportContent(source, target, action.IsNewName(), action.IsNewUserName(), duplicate);
					commit = true;
				}
				finally
				{
					EndImport(source, target, commit);
				}
			}
			finally
			{
				importParent = outerParent;
			}
		}

		protected virtual void BeginImport(TObject source, TObject target)
		{
			target.BeginEdit();
		}

		protected virtual void EndImport(TObject source, TObject target, bool commit)
		{
			if (commit)
				target.EndEdit();
			else
				target.CancelEdit();
		}

		/// <summary>
		/// Without a callback an existing match is kept; a match of another kind leaves the option
		/// undefined, and the entity is added under a generated name.
		/// </summary>
		protected virtual DuplicateOption GetDuplicateOption(TObject source, TObject target, IBusinessObject duplicate)
		{
			var callback = GetDuplicateOptionCallback();
			var option = callback != null ? callback(source, target, duplicate) : DuplicateOption.Undefined;
			if (option == DuplicateOption.Undefined && target != null)
				option = DuplicateOption.Skip;
			return option;
		}

		protected virtual void ProcessSubItems(TObject source, TObject target, bool userSelected, bool skipped)
		{
			foreach (var service in Services.GetChildServices<TObject>())
				service.Execute(source, target, userSelected, skipped);
		}

		private void Add(TObject source, TObject target, DuplicateAction action)
		{
			if (sourceSet.Put(source))
				targetInfo.Add(new TargetInfo { Target = target, Action = action });
		}

		private bool TryGetTarget(TObject source, out TObject target)
		{
			var index = sourceSet.IndexOf(source.Id);
			target = index >= 0 ? targetInfo[index].Target : null;
			return index >= 0;
		}

		/// <summary>
		/// Whether the item is already the target of another source, so it can't serve as an
		/// alternative.
		/// </summary>
		private bool IsAssigned(TObject target)
		{
			for (var i = 0; i < targetInfo.Count; i++)
			{
				if (targetInfo[i].Target == target)
					return true;
			}
			return false;
		}

		protected TObject GetTarget(TObject source) => TryGetTarget(source, out var target) ? target : null;

		internal DuplicateAction GetAction(TObject source)
		{
			var index = sourceSet.IndexOf(source.Id);
			return index >= 0 ? targetInfo[index].Action : DuplicateAction.None;
		}

		#endregion

		#region Resolution

		protected virtual TObject ResolveCore(TObject source, TParent targetParent) => ProcessItem(source, targetParent, false, true);

		/// <summary>
		/// Returns the target the source entity is replicated to, replicating it when this run has
		/// not done so yet.
		/// </summary>
		public TObject Resolve(TObject source)
		{
			if (source == null)
				return null;
			if (TryGetTarget(source, out var target))
				return target;
			return ResolveCore(source, ResolveParent(GetParent(source)));
		}

		public TObject Resolve(EntityId? sourceId) => sourceId.HasValue ? Resolve(GetSource(sourceId.Value)) : null;

		public EntityId ResolveId(TObject source) => Resolve(source).Id;

		public EntityId ResolveId(EntityId sourceId) => ResolveId(GetSource(sourceId));

		public EntityId? ResolveId(EntityId? sourceId) => sourceId.HasValue ? ResolveId(sourceId.Value) : (EntityId?)null;

		/// <summary>
		/// Replicates the source entity as a new target under a generated or prompted name, even when
		/// it was already replicated onto an existing target.
		/// </summary>
		public TObject ResolveNew(TObject source, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			if (TryGetTarget(source, out var existing) && GetAction(source).IsNewName())
				return existing;

			var targetParent = ResolveParent(GetParent(source));
			var action = promptForNewName ? DuplicateAction.AddWithNewName : DuplicateAction.AutoAddWidthNewName;
			var target = AddNew(source, targetParent);
			Add(source, target, action);
			Import(source, target, targetParent, action, true, newNameOriginator);
			LogAction(source, target, action);
			ProcessSubItems(source, target, IsSelected(source), false);
			return target;
		}

		public EntityId ResolveNewId(EntityId sourceId, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			return ResolveNew(GetSource(sourceId), promptForNewName, newNameOriginator).Id;
		}

		public EntityId? ResolveNewId(EntityId? sourceId, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			return sourceId.HasValue ? ResolveNewId(sourceId.Value, promptForNewName, newNameOriginator) : (EntityId?)null;
		}

		/// <summary>
		/// Returns the source library's entity with the given id.
		/// </summary>
		public TObject GetSource(EntityId sourceId) => GetManager(Replicator.Source.SubEntityManager).Resolve(sourceId);

		#endregion

		#region Names

		/// <summary>
		/// The name the target is imported with: a new name when asked for, else the source's name
		/// for a new target and the target's own name for an existing one.
		/// </summary>
		protected string ResolveName(TObject source, TObject target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			if (withNewName)
				return ResolveNewName(source, target, promptForNewName, newNameOriginator);
			return GetName(target.IsNew() ? source : target);
		}

		protected string ResolveNewName(TObject source, TObject target, bool promptForNewName, IBusinessObject newNameOriginator)
		{
			var parent = importParent ?? GetParent(target);
			Func<string, bool> isUnique = name => !IsDuplicateName(name, source, parent);
			Func<string> generateUniqueName = () => GenerateUniqueName(GetName(source), GetNameMaxLength(target), isUnique);

			var callback = promptForNewName ? GetNamePromptCallback() : null;
			var result = callback?.Invoke(newNameOriginator, target, generateUniqueName, isUnique);
			return string.IsNullOrEmpty(result) ? generateUniqueName() : result;
		}

		/// <summary>
		/// Appends " (2)", " (3)", ... to the name, shortening the name so the result fits.
		/// </summary>
		private static string GenerateUniqueName(string name, int maxLength, Func<string, bool> isUnique)
		{
			name = name ?? string.Empty;
			for (var number = 2; ; number++)
			{
				var suffix = string.Format(CultureInfo.InvariantCulture, " ({0})", number);
				var stem = name.Length + suffix.Length > maxLength ? name.Substring(0, Math.Max(0, maxLength - suffix.Length)) : name;
				var candidate = stem + suffix;
				if (isUnique(candidate))
					return candidate;
			}
		}

		private static string GetName(TObject item) => item is INameProvider provider ? provider.Name : (string)item[PropertyIds.Name].Value;

		#endregion

		#region Logging

		public LogWriter Log => Replicator.Log;

		private EntityLogContainer LogContainer =>
			logContainer ?? (logContainer = new EntityLogContainer(this, (string)BODescriptor.GetDescriptor<TObject>().DefaultDescription));

		protected virtual void LogAction(TObject source, TObject target, DuplicateAction action)
		{
			LogContainer.Add(target, action, GetItemIdentification(target), GetItemIdentification(source));
		}

		/// <summary>
		/// Writes the entries logged under the given target parent.
		/// </summary>
		public void WriteLog(object parent)
		{
			logContainer?.WriteSubItems(parent);
		}

		public void WriteSubItemLog(object item)
		{
			WriteSubItemLogCore(item);
		}

		protected virtual void WriteSubItemLogCore(object item)
		{
			if (item is TObject target)
			{
				foreach (var service in Services.GetChildServices<TObject>())
					service.WriteLog(target);
			}
		}

		object IEntityLogParentProvider.GetParent(BusinessEntity item) => GetParent((TObject)item);

		#endregion

		public override void Cleanup()
		{
			sourceSet.TrimToZero();
			targetInfo.TrimToZero();
			logContainer?.Cleanup();
			importParent = null;
			base.Cleanup();
		}
	}
}
