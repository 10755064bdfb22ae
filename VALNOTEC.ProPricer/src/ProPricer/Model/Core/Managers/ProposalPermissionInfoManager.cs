/*
 * Holds permission records that link a proposal to a user, keyed by the pair of their ids. Only
 * pairs included by some open view are loaded. Open pins matching items, registers the view, pulls
 * the records for the view's parent and loads the pairs not yet present; Close drops the view and
 * unpins. While a record set is being turned into items it sits on processingStack, so
 * GetActualPermissions can still answer from the raw data. External changes arrive through the
 * modification service, and disposing a proposal or user unloads every item that refers to it.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;
using T = VALNOTEC.ProPricer.Data.Core.DTO.ProposalPermissionInfoData;
using EM = VALNOTEC.ProPricer.Data.Core.IEntityModificationService<VALNOTEC.ProPricer.Model.ProposalPermissionInfo, VALNOTEC.ProPricer.Data.Core.DTO.ProposalPermissionInfoData>;
using S = VALNOTEC.ProPricer.Data.ProposalPermissionSet;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0038 : ProposalPermissionInfo を扱う BO#0038 のエンティティを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class ProposalPermissionInfoManager : BOManager<Workspace, ProposalPermissionInfo>, IBOSubItemManager<Proposal>, IBOSubItemManager<User>, EM
	{
		/// <summary>
		/// One entry per (proposal id, user id) pair; Find looks this key up, while FindCore scans
		/// the entries by entity id.
		/// </summary>
		private KeyedSetBuffer<(EntityId proposalId, EntityId userId), ProposalPermissionInfo> items;
		/// <summary>
		/// Each registered view is asked whether it includes a pair when items load, and each
		/// receives change notifications.
		/// </summary>
		private SetBuffer<ProposalPermissionInfoView> views;			// 登録済みのビューのリスト
		/// <summary>
		/// Pushed and popped in try/finally around each load pass, so an entry exists only while
		/// its records are being converted.
		/// </summary>
		private DequeBuffer<DataContainer<DataRecord<T>>> processingStack;		// ビュー生成中のコレクションのスタック

		internal new SystemEntityManager ParentManager => (SystemEntityManager)base.ParentManager;

		#region 初期化処理

		protected override void Initialize()
		{
			base.Initialize();

			items = KeyProvider.CreateKeyedSetBuffer<(EntityId proposalId, EntityId userId), ProposalPermissionInfo>();
			views = new SetBuffer<ProposalPermissionInfoView>(0);

			// Registers this manager as the handler for external create, update and delete of
			// these entities.
			RegisterModificationService<EM>(this);

			// Joining both parents' sub-managers lets DisposeContent drop items when either their
			// proposal or their user is disposed.
			ParentManager.Proposal.AddSubManager(this);
			ParentManager.User.AddSubManager(this);
		}

		#endregion

		internal override IEnumerable<ProposalPermissionInfo> GetItems() => items;

		#region コレクションの開始と終了

		/// <summary>
		/// Existing items are pinned before the view is registered; the pull then loads only pairs
		/// not already present.
		/// </summary>
		internal void Open(ProposalPermissionInfoView view)
		{
			foreach (var item in items)
				if (view.Include(item.ProposalId, item.UserId))
					item.Pin();

			views.Add(view);
			view.manager = this;

			try
			{
				var set = PullContent(view.Parent);

				processingStack.Push(set);
				try
				{
					// Find skips loaded pairs, so a second view over the same data adds no
					// duplicates.
					foreach (var r in set)
						if (Find(r.Data.ProposalId, r.Data.UserId) == null)
							Load(r);
				}
				finally
				{
					processingStack.Pop();
				}
			}
			catch
			{
				// On any failure the view is unregistered and its pins released before the
				// exception is rethrown.
				Close(view);
				throw;
			}
		}

		internal void Close(ProposalPermissionInfoView view)
		{
			view.manager = null;
			views.Remove(view);

			// Walks the items by index from the end; each Unpin here pairs with the Pin that Open
			// or Load made for this view.
			for (var i = items.Count; --i >= 0;)
			{
				var item = items.GetAt(i);
				if (view.Include(item.ProposalId, item.UserId))
					item.Unpin();
			}
		}

		#endregion

		internal IEnumerable<ProposalPermissionInfo> GetItems(ProposalPermissionInfoView view)
		{
			foreach (var item in items)
				if (view.Include(item.Proposal.Id, item.User.Id))
					yield return item;
		}

		/// <summary>
		/// Returns the loaded item, or creates one with no record data when some view includes the
		/// pair; a pair outside every view gives null.
		/// </summary>
		internal ProposalPermissionInfo GetItem(Proposal proposal, User user)
		{
			var item = Find(proposal.Id, user.Id);

			if (item != null) return item;

			foreach (var view in views)
				if (view.Include(proposal.Id, user.Id))
					return Load(proposal, user);

			return null;
		}

		/// <summary>
		/// Checks in order: full access returns Full, then a loaded item's buffer, then records
		/// still on processingStack. If none match, the result is Empty.
		/// </summary>
		internal S GetActualPermissions(Proposal proposal, User user)
		{
			if (user.HasFullAccessFor(proposal)) return S.Full;

			var item = Find(proposal.Id, user.Id);
			if (item != null) return item.DataBuffer.Permissions;

			// Lets permission checks made during Open or CreateEntities see records whose items do
			// not exist yet.
			foreach (var set in processingStack)
				foreach (var content in set)
					if (content.Data.ProposalId == proposal.Id && content.Data.UserId == user.Id)
						return content.Data.Permissions;

			return S.Empty;
		}

		#region アイテムのロードとアンロード

		private ProposalPermissionInfo Load(DataRecord<T> content)
		{
			var user = ParentManager.User.Resolve(content.Data.UserId);
			var proposal = ParentManager.Proposal.Resolve(content.Data.ProposalId);

			return Load(proposal, user, content);
		}

		/// <summary>
		/// With default content the item holds no stored data. It is added and pinned but raises no
		/// OnChanged.
		/// </summary>
		private ProposalPermissionInfo Load(Proposal proposal, User user, DataRecord<T> content = default)
		{
			var item = new ProposalPermissionInfo(this, proposal, user, content);
			items.Add(item);

			// An item is pinned once for every view that includes it, matching the single Unpin
			// per view in Close.
			foreach (var view in views)
				if (view.Include(proposal.Id, user.Id))
					item.Pin();

			/*
				創成直後の BO 要素を読み込んだ直後はコレクションへの追加処理が完了しているか取り除かれているため、通知できない。
				追加処理が完了していない状態で通知するとインデックスの管理などで破綻するため、通知しない方が良い。
			*/
			if (content.Data != null)
				OnChanged(item);

			return item;
		}

		internal void Unload(ProposalPermissionInfo item)
		{
			// Removes the entry by the item's key, then disposes the item.
			items.Remove(item.Key);
			item.Dispose();
		}

		private void Unload(int index)
		{
			items.RemoveAt(index).Dispose();
		}

		#endregion

		/// <summary>
		/// The proposal is told first, then every registered view.
		/// </summary>
		internal void OnChanged(ProposalPermissionInfo item)
		{
			item.Proposal.OnPermissionInfoChanged(item);

			foreach (var view in views) view.OnChanged(item);
		}

		#region 要素の捜索

		private ProposalPermissionInfo Find(EntityId proposalId, EntityId userId)
		{
			return KeyedSet.Find<(EntityId proposalId, EntityId userId), ProposalPermissionInfo>(items, (proposalId, userId)).GetValueOrDefault();
		}

		/// <summary>
		/// Linear scan; items for which IsNew() is true are skipped and never match an id.
		/// </summary>
		internal override ProposalPermissionInfo FindCore(EntityId id)
		{
			foreach (var item in items)
				if (!item.IsNew() && item.Id == id) return item;

			return null;
		}

		#endregion

		#region コンテンツの取得

		private DataContainer<DataRecord<T>> PullContent(BusinessEntity parent)
		{
			// Master and Detail are requested for every parent; a User parent adds Master1.
			var flags = CoreDataFlags.Master | CoreDataFlags.Detail;

			if (parent is User)
				flags |= CoreDataFlags.Master1;

			return DataManager.GetEntityDataSet<ProposalPermissionInfo, T>((Optional<EntityId>)parent.Id, flags);
		}

		#endregion

		#region EM の実装

		/// <summary>
		/// Existing pairs take the external update. An unknown pair is loaded only if some view
		/// includes it, and the break stops a second load for another view.
		/// </summary>
		void EM.CreateEntities(DataContainer<DataRecord<T>> dataSet, DataContainer<EntityId> parentIdSet)
		{
			processingStack.Push(dataSet);

			try
			{
				foreach (var r in dataSet)
				{
					var item = Find(r.Data.ProposalId, r.Data.UserId);

					if (item != null)
					{
						item.ApplyExternalUpdate(r);
						continue;
					}

					foreach (var view in views)
					{
						if (view.Include(r.Data.ProposalId, r.Data.UserId))
						{
							Load(r);
							break;
						}
					}
				}
			}
			finally
			{
				processingStack.Pop();
			}
		}

		/// <summary>
		/// Only loaded pairs are updated; records for unloaded pairs are ignored.
		/// </summary>
		void EM.UpdateEntities(DataContainer<DataRecord<T>> dataSet)
		{
			foreach (var r in dataSet)
			{
				var item = Find(r.Data.ProposalId, r.Data.UserId);
				if (item != null) item.ApplyExternalUpdate(r);
			}
		}

		/// <summary>
		/// Deletions carry only ids, so items are found by FindCore's scan rather than by the pair
		/// key.
		/// </summary>
		void EM.DeleteEntities(DataContainer<EntityId> idSet)
		{
			foreach (var id in idSet)
			{
				var item = FindCore(id);
				if (item != null) item.ApplyExternalDelete();
			}
		}

		#endregion

		#region IBOSubItemManager<Proposal> の実装

		/// <summary>
		/// Runs backwards because Unload removes by index, so the indices still to visit stay
		/// valid.
		/// </summary>
		void IBOSubItemManager<Proposal>.DisposeContent(Proposal parent)
		{
			for (var i = items.Count; --i >= 0;)
				if (items.GetAt(i).ProposalId == parent.Id) Unload(i);
		}

		/// <summary>
		/// These hooks do nothing here; only DisposeContent removes stored items.
		/// </summary>
		void IBOSubItemManager<Proposal>.Initialize(BOManager<Proposal> parentManager) { }
		void IBOSubItemManager<Proposal>.InitializeNewContent(Proposal parent) { }
		void IBOSubItemManager<Proposal>.DeleteContent(Proposal parent, IUndoContext undoContext) { }
		void IBOSubItemManager<Proposal>.UnloadContent(Proposal parent) { }
		void IBOSubItemManager<Proposal>.RefreshContent(Proposal parent) { }

		#endregion

		#region IBOSubItemManager<User> の実装

		/// <summary>
		/// Same backward removal as for proposals, matching on user id instead.
		/// </summary>
		void IBOSubItemManager<User>.DisposeContent(User parent)
		{
			for (var i = items.Count; --i >= 0;)
				if (items.GetAt(i).UserId == parent.Id) Unload(i);
		}

		void IBOSubItemManager<User>.Initialize(BOManager<User> parentManager) { }
		void IBOSubItemManager<User>.InitializeNewContent(User parent) { }
		void IBOSubItemManager<User>.DeleteContent(User parent, IUndoContext undoContext) { }
		void IBOSubItemManager<User>.UnloadContent(User parent) { }
		void IBOSubItemManager<User>.RefreshContent(User parent) { }

		#endregion

		#region サポート対象外の操作

		/// <summary>
		/// Resolving by id alone throws NotSupportedException; items are reached through a proposal
		/// and user pair.
		/// </summary>
		protected override ProposalPermissionInfo TryResolve(EntityId id) => throw NotSupportted();
		protected override ProposalPermissionInfo GetItemCore() => throw NotSupportted();
		protected override ProposalPermissionInfo ResolveItemCore() => throw NotSupportted();

		static Exception NotSupportted() => new NotSupportedException();

		#endregion
	}
}
