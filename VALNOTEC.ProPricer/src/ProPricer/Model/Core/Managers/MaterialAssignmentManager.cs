/*
 * Manages the tree of MaterialAssignment items under a Proposal, where each record's
 * ParentMaterialId places it inside another item's children collection. Loading is driven from the
 * root collection only. One call fetches the proposal's assignments and associated costs. It
 * queues both, plus the library materials and cost sources they refer to, in a single load context
 * and then runs it. A case-insensitive name index is kept in step through the add, remove, clear,
 * reset, trim and update hooks, and FindAll flushes pending index updates before searching.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using System;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0024 : MaterialAssignment を扱う BO#0024 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class MaterialAssignmentManager : EntityModels.BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMManager
	{
		private MaterialAssignmentAssociatedCostManager associatedCostAssignmentManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialAssignmentAssociatedCostManager AssociatedCostAssignment => GetSubManager(ref associatedCostAssignmentManager);

		/// <summary>
		/// Maps names to assignments using each item's DataBuffer Name, compared ignoring case, so
		/// several items can share one key and FindAll yields every match.
		/// </summary>
		internal BOKeyIndex<string, MaterialAssignment> nameIndex;


		private MaterialAssignmentManager()
		{
			nameIndex = new BOKeyIndex<string, MaterialAssignment>(NameIndexController.Instance);
		}

		protected override MaterialAssignmentCollection GetCollectionValue(Proposal parent) => parent.materials;
		protected override void SetCollectionValue(Proposal parent, MaterialAssignmentCollection value) => parent.materials = value;

		#region ツリー構造 (継承ベースのツリー構造) のサポート

		internal override bool IsHierarchicalEntityManager => true;

		/// <summary>
		/// ParentMaterialId is the tree link; the two members below read and replace an item's
		/// children collection for the base to fill.
		/// </summary>
		protected override EntityId? GetParentItemId(MaterialAssignmentData data) => data.ParentMaterialId;
		protected override MaterialAssignmentCollection GetSubCollectionValue(MaterialAssignment item) => item.children;
		protected override void SetSubCollectionValue(MaterialAssignment item, MaterialAssignmentCollection value) => item.children = value;

		#endregion

		#region コレクションのロード

		internal override void LoadCollection(MaterialAssignmentCollection target)
		{
			// Sub-collections return at once, because the root load already reads every assignment
			// of the proposal by its id.
			if (!target.IsRoot()) return;

			var content = DataManager.GetProposalMaterialContent(target.ParentProposal.Id);

			using (var context = new BOLoadContext())
			{
				// Assignments and their associated costs are queued in the same context, so both
				// are materialized by the single Execute below.
				context.Add(PrepareLoader(ref content.Assignments));
				context.Add(AssociatedCostAssignment.PrepareLoader(ref content.AssociatedCosts));

				// Sets drop duplicates, so a material used by ten assignments is requested once;
				// assignments with a null MaterialId or MatCostSourceId add nothing.
				var materialIdSet = new SetBuffer<EntityId>(0);
				var costSourceIdSet = new SetBuffer<EntityId>(0);

				foreach (var r in content.Assignments)
				{
					if (r.Data.MaterialId != null) materialIdSet.Put(r.Data.MaterialId.Value);
					if (r.Data.MatCostSourceId != null) costSourceIdSet.Put(r.Data.MatCostSourceId.Value);
				}

				// 関連するライブラリ要素をロード予約
				target.LibraryEntityManager.MaterialLibrary.Material.EnsureLoaded(context, ref materialIdSet);
				target.LibraryEntityManager.MaterialLibrary.Material.CostSource.EnsureLoaded(context, ref costSourceIdSet);

				// Runs all queued loads together; the using block disposes the context even if
				// Execute throws.
				context.Execute();
			}
		}

		#endregion

		/// <summary>
		/// The name index entry is added after the base add, and RemoveItem drops it after the base
		/// remove, keeping index and collection in step.
		/// </summary>
		internal override void AddItem(MaterialAssignment item)
		{
			base.AddItem(item);

			// インデックスの登録
			nameIndex.Add(item);
		}

		internal override void RemoveItem(MaterialAssignment item)
		{
			base.RemoveItem(item);

			// インデックスの削除
			nameIndex.Remove(item);
		}

		protected override void ClearIndexes()
		{
			base.ClearIndexes();
			nameIndex.Clear();
		}

		/// <summary>
		/// Reset shrinks the name index with TrimToZero, while ClearIndexes only empties it with
		/// Clear.
		/// </summary>
		protected override void ResetIndexes()
		{
			base.ResetIndexes();
			nameIndex.TrimToZero();
		}

		protected override void TrimIndexes()
		{
			nameIndex.TrimExcess();
		}

		/// <summary>
		/// 項目のキーを更新します。
		/// </summary>
		/// <param name="item">更新するアイテム。</param>
		internal override void UpdateIndexes(MaterialAssignment item)
		{
			base.UpdateIndexes(item);
			// インデックスの更新
			nameIndex.Update(item);
		}

		/// <summary>
		/// Delegates to the edit manager for the whole MaterialAssignmentCollection type rather
		/// than for a single item.
		/// </summary>
		internal void UpdateIndexes()
		{
			DataManager.EditManager.UpdateIndexes<MaterialAssignmentCollection>();
		}

		// インデックスを利用して検索します。
		internal BOKeyIndex<string, MaterialAssignment>.Iterator FindAll(string name)
		{
			// Pending index updates run first so that a renamed item is found under its current
			// name rather than its old key.
			UpdateIndexes();
			return nameIndex.FindAll(name);
		}

		sealed class NameIndexController : IBOKeyIndexController<string, MaterialAssignment>
		{
			public static readonly NameIndexController Instance = new NameIndexController();

			/// <summary>
			/// Hashing and equality both use this comparer, so "Steel" and "STEEL" hash alike and
			/// match.
			/// </summary>
			static System.Collections.Generic.IEqualityComparer<string> KeyComparer => System.StringComparer.OrdinalIgnoreCase;

			BOKeyIndex<string, MaterialAssignment>.Handle IBOKeyIndexController<string, MaterialAssignment>.GetHandle(MaterialAssignment item) => item.nameIndexHandle;
			void IBOKeyIndexController<string, MaterialAssignment>.SetHandle(MaterialAssignment item, BOKeyIndex<string, MaterialAssignment>.Handle value) => item.nameIndexHandle = value;
			/// <summary>
			/// An item whose DataBuffer is null yields a null key.
			/// </summary>
			string IBOKeyIndexController<string, MaterialAssignment>.GetKey(MaterialAssignment item) => item.DataBuffer?.Name;
			/// <summary>
			/// A null key hashes to 0 without reaching the comparer; equality still goes through
			/// the comparer, which treats two nulls as equal.
			/// </summary>
			int IBOKeyIndexController<string, MaterialAssignment>.GetHashCode(string key) => key != null ? KeyComparer.GetHashCode(key) : 0;
			bool IBOKeyIndexController<string, MaterialAssignment>.Equals(string x, string y) => KeyComparer.Equals(x, y);
		}
	}
}
