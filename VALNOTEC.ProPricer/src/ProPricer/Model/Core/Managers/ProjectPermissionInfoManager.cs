/*
 * Caches project permission records keyed by the (project id, user id) pair, loading them while an
 * open view covers them. Loading a stored record notifies its project through OnChanged.
 * processingStack holds the record batches currently being applied. While a batch is applied,
 * GetAllowView can already deny pairs that have no item yet. Open registers the view before
 * pulling, so that Load pins new items for it, and a failure during the pull rolls back the
 * registration through Close. External updates are not supported; creates and deletes are merged
 * like in the proposal counterpart.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class ProjectPermissionInfoManager :
		BOManager<Workspace, ProjectPermissionInfo>,
		IBOSubItemManager<Project>,
		IBOSubItemManager<User>,
		IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData>
	{
		private KeyedSetBuffer<(EntityId projectId, EntityId userId), ProjectPermissionInfo> items;
		private SetBuffer<ProjectPermissionInfoView> views;
		/// <summary>
		/// Used as a stack: each batch is pushed before processing and popped in a finally block,
		/// so nested batches unwind in order.
		/// </summary>
		private DequeBuffer<DataContainer<DataRecord<ProjectPermissionInfoData>>> processingStack;

		internal SystemEntityManager ParentManager { get { return (SystemEntityManager)base.ParentManager; } }

		protected override void Initialize()
		{
			base.Initialize();
			items = KeyProvider.CreateKeyedSetBuffer<(EntityId projectId, EntityId userId), ProjectPermissionInfo>();
			views = new SetBuffer<ProjectPermissionInfoView>(0);

			RegisterModificationService<IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData>>(this);

			ParentManager.Project.AddSubManager(this);
			ParentManager.User.AddSubManager(this);
		}

		internal override IEnumerable<ProjectPermissionInfo> GetItems()
		{
			return items;
		}

		internal void Open(ProjectPermissionInfoView view)
		{
			// Pins the cached items this view includes before new records arrive.
			foreach (var item in items)
			{
				if (view.Include(item.ProjectId, item.UserId))
					item.Pin();
			}
			// Added before the pull so that Load, which pins for every including view, also pins
			// the items it creates for this view.
			views.Add(view);
			view.manager = this;
			// If pulling or loading throws, Close removes the view and its pins before the
			// exception is rethrown.
			try
			{
				var pullResult = PullContent(view.Parent);
				// Makes the records in this batch visible to GetAllowView while they are being
				// turned into items.
				processingStack.Push(pullResult);
				try
				{
					foreach (var content in pullResult)
					{
						var item = Find(content.Data.ProjectId, content.Data.UserId);
						if (item == null)
							Load(content);
					}
				}
				finally { processingStack.Pop(); }
			}
			catch
			{
				Close(view);
				throw;
			}
		}

		internal void Close(ProjectPermissionInfoView view)
		{
			view.manager = null;
			views.Remove(view);
			for (int i = items.Count - 1; i >= 0; i--)
			{
				var item = items.GetAt(i);
				if (view.Include(item.ProjectId, item.UserId))
					item.Unpin();
			}
		}

		/// <summary>
		/// Returns the cached item, or creates one with default content when any open view includes
		/// the pair. Load pins it once per including view and, because there is no record data,
		/// does not call OnChanged. If no view includes the pair, the result is null.
		/// </summary>
		internal ProjectPermissionInfo GetItem(Project project, User user)
		{
			var item = Find(project.Id, user.Id);
			if (item != null)
				return item;

			foreach (var view in views)
			{
				if (view.Include(project.Id, user.Id))
					return Load(project, user);
			}
			return null;
		}

		/// <summary>
		/// A cached item answers from its AllowView. A pair that appears in a batch still being
		/// processed but has no item yet is denied. Any other pair is allowed. For example, a
		/// record for (P, U) seen during Open before Load reaches it makes the call return false.
		/// </summary>
		internal bool GetAllowView(Project project, User user)
		{
			var item = Find(project.Id, user.Id);
			if (item != null)
				return item.DataBuffer.AllowView;

			foreach (var processingContainer in processingStack)
			{
				foreach (var content in processingContainer)
				{
					if (content.Data.ProjectId == project.Id && content.Data.UserId == user.Id)
						return false;
				}
			}
			// По умолчанию разрешаем доступ
			return true;
		}

		private ProjectPermissionInfo Load(DataRecord<ProjectPermissionInfoData> content)
		{
			var user = ParentManager.User.Resolve(content.Data.UserId);
			var project = ParentManager.Project.Resolve(content.Data.ProjectId);
			return Load(project, user, content);
		}

		private ProjectPermissionInfo Load(Project project, User user, DataRecord<ProjectPermissionInfoData> content = default)
		{
			var item = new ProjectPermissionInfo(this, project, user, content);
			items.Add(item);

			// Pins once per including view, matching the Unpin that Close makes for each view.
			foreach (var view in views)
			{
				if (view.Include(project.Id, user.Id))
					item.Pin();
			}

			// Only items built from a stored record notify the project; default items from GetItem
			// do not.
			if (content.Data != null)
				OnChanged(item);

			return item;
		}

		internal void Unload(ProjectPermissionInfo item)
		{
			items.Remove(item.Key);
			item.Dispose();
		}

		private void Unload(int index)
		{
			items.RemoveAt(index).Dispose();
		}

		internal void OnChanged(ProjectPermissionInfo item)
		{
			item.Project.OnPermissionInfoChanged(item);
		}

		private ProjectPermissionInfo Find(EntityId projectId, EntityId userId)
		{
			return KeyedSet.Find(items, (projectId, userId))
				.GetValueOrDefault();
		}

		internal override ProjectPermissionInfo FindCore(EntityId id)
		{
			foreach (var item in items)
				if (!item.IsNew() && item.Id == id)
					return item;
			return null;
		}

		private DataContainer<DataRecord<ProjectPermissionInfoData>> PullContent(BusinessEntity parent)
		{
			var flags = CoreDataFlags.Master;
			if (parent is User)
				flags |= CoreDataFlags.Master1;

			return DataManager.GetEntityDataSet<ProjectPermissionInfo, ProjectPermissionInfoData>(parent.Id, flags);
		}

		#region IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData> Members

		/// <summary>
		/// The batch is pushed so that GetAllowView sees pairs not yet loaded while the batch is
		/// applied.
		/// </summary>
		void IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData>.CreateEntities(DataContainer<DataRecord<ProjectPermissionInfoData>> dataSet, DataContainer<EntityId> parentIdSet)
		{
			processingStack.Push(dataSet);
			try
			{
				foreach (var content in dataSet)
				{
					var item = Find(content.Data.ProjectId, content.Data.UserId);
					if (item != null)
						item.ApplyExternalUpdate(content);
					else
					{
						foreach (var view in views)
						{
							if (view.Include(content.Data.ProjectId, content.Data.UserId))
							{
								Load(content);
								// One Load is enough, because Load already pins the item for every
								// including view.
								break;
							}
						}
					}
				}
			}
			finally { processingStack.Pop(); }
		}

		void IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData>.DeleteEntities(DataContainer<EntityId> idSet)
		{
			foreach (var id in idSet)
			{
				var item = FindCore(id);
				if (item != null)
					item.ApplyExternalDelete();
			}
		}

		#endregion

		#region IBOSubItemManager<Project> Members

		/// <summary>
		/// Matches by project id and runs backwards because Unload(i) removes at that index.
		/// </summary>
		void IBOSubItemManager<Project>.DisposeContent(Project parent)
		{
			for (int i = items.Count - 1; i >= 0; i--)
				if (items.GetAt(i).ProjectId == parent.Id)
					Unload(i);
		}

		#endregion

		#region IBOSubItemManager<User> Members

		void IBOSubItemManager<User>.DisposeContent(User parent)
		{
			for (int i = items.Count - 1; i >= 0; i--)
				if (items.GetAt(i).UserId == parent.Id)
					Unload(i);
		}

		#endregion

		#region Not Supporteds

		/// <summary>
		/// External updates to existing records are rejected.
		/// </summary>
		void IEntityModificationService<ProjectPermissionInfo, ProjectPermissionInfoData>.UpdateEntities(DataContainer<DataRecord<ProjectPermissionInfoData>> dataSet) { throw NotSupportted(); }

		void IBOSubItemManager<Project>.Initialize(BOManager<Project> parentManager) { }

		void IBOSubItemManager<Project>.InitializeNewContent(Project parent) { }

		void IBOSubItemManager<Project>.DeleteContent(Project parent, IUndoContext undoContext) { }

		void IBOSubItemManager<Project>.UnloadContent(Project parent) { }

		void IBOSubItemManager<Project>.RefreshContent(Project parent) { }

		void IBOSubItemManager<User>.Initialize(BOManager<User> parentManager) { }

		void IBOSubItemManager<User>.InitializeNewContent(User parent) { }

		void IBOSubItemManager<User>.DeleteContent(User parent, IUndoContext undoContext) { }

		void IBOSubItemManager<User>.UnloadContent(User parent) { }

		void IBOSubItemManager<User>.RefreshContent(User parent) { }

		protected override ProjectPermissionInfo TryResolve(EntityId id) { throw NotSupportted(); }

		protected override ProjectPermissionInfo GetItemCore() { throw NotSupportted(); }

		protected override ProjectPermissionInfo ResolveItemCore() { throw NotSupportted(); }

		/// <summary>
		/// Shared factory for the NotSupportedException thrown by the unsupported members above.
		/// </summary>
		private static Exception NotSupportted()
		{
			return new System.NotSupportedException();
		}

		#endregion
	}
}
