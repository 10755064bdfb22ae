/*
 * Holds the material assignments either directly under a proposal or under a parent assignment; a
 * collection counts as root when its parent object is not a MaterialAssignment. Next to the base
 * item storage it keeps a key index from material to assignments. Every add, remove, clear and
 * dispose of the storage is mirrored into that index, and UpdateIndexes lets an item refresh its
 * own entry. Find by material first has the edit manager update the indexes and then reads the
 * index. Find by name asks the manager and keeps only the hits from this collection. Cost info
 * changes are forwarded to each item.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class MaterialAssignmentCollection : BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMCollection, IMaterialAssignmentCollection
	{
		/// <summary>
		/// Each item's handle into this index is stored on the item itself, through
		/// MaterialIndexController.
		/// </summary>
		internal BOKeyIndex<IMaterial, MaterialAssignment> materialIndex;

		private MaterialAssignmentCollection()
		{
		}

		public CoreObject Parent => this.ParentObject;

		public MaterialAssignment ParentMaterial => this.ParentObject as MaterialAssignment;

		public bool IsRoot() => !(this.ParentObject is MaterialAssignment);

		internal new MaterialAssignmentManager Manager => (MaterialAssignmentManager)base.Manager;

		/// <inheritdoc />
		protected override bool IsReadOnlyCore()
		{
			MaterialAssignment parentMaterial = this.ParentMaterial;

			// Only nested collections can be read-only, and only while the parent is not updating.
			// For example, a saved parent of type Assembly leaves the collection editable, while a
			// new parent, or a saved parent of any other type, makes it read-only.
			return parentMaterial != null
				&& !parentMaterial.StateIs(StateFlags.Updating)
				&& (parentMaterial.IsNew() || parentMaterial.PersistentDataBuffer.Type != Data.MaterialType.Assembly);
		}

		/// <inheritdoc />
		protected override bool IsLockable() => !this.IsRoot();

		/// <inheritdoc />
		internal override bool CanUnloadContent() => false;

		/// <inheritdoc />
		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			// The index is recreated along with the item storage, so the two start out in step.
			this.materialIndex = new BOKeyIndex<IMaterial, MaterialAssignment>(MaterialIndexController.Instance);
		}

		/// <inheritdoc />
		protected override void CoreAddItem(MaterialAssignment item)
		{
			base.CoreAddItem(item);
			this.materialIndex.Add(item);
		}

		/// <inheritdoc />
		protected override void CoreRemoveItem(MaterialAssignment item)
		{
			base.CoreRemoveItem(item);
			this.materialIndex.Remove(item);
		}

		/// <inheritdoc />
		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			this.materialIndex.Clear();
		}

		/// <inheritdoc />
		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			// Trims the index down to nothing alongside the disposed storage.
			this.materialIndex.TrimToZero();
		}

		internal void UpdateIndexes(MaterialAssignment item) => this.materialIndex.Update(item);

		public DequeBuffer<MaterialAssignment> Find(IMaterial material)
		{
			using (Workspace.SynchronizationScope synchronized = this.OpenSynchronizationScope())
			{
				this.EnsureIsAccessible();

				DequeBuffer<MaterialAssignment> results = new DequeBuffer<MaterialAssignment>(0);

				// Pending edits can change an item's material, so the indexes are brought up to
				// date before the lookup.
				this.EditManager.UpdateIndexes(this);

				foreach (MaterialAssignment assignment in this.materialIndex.FindAll(material))
				{
					results.Add(assignment);
				}

				return results;
			}
		}

		public DequeBuffer<MaterialAssignment> Find(String name)
		{
			using (Workspace.SynchronizationScope synchronized = this.OpenSynchronizationScope())
			{
				this.EnsureIsAccessible();

				DequeBuffer<MaterialAssignment> results = new DequeBuffer<MaterialAssignment>(0);

				foreach (MaterialAssignment assignment in this.Manager.FindAll(name))
				{
					// The manager's name search can return assignments from other collections, so
					// only items owned by this collection are kept.
					if (assignment.ParentCollection == this)
						results.Add(assignment);
				}

				return results;
			}
		}

		internal void OnCostInfoChanged(CostInfoChangeContext changeContext)
		{
			foreach (MaterialAssignment assignment in this.items)
			{
				assignment.OnCostInfoChanged(changeContext);
			}
		}

		private sealed class MaterialIndexController : IBOKeyIndexController<IMaterial, MaterialAssignment>
		{
			public static readonly MaterialIndexController Instance = new MaterialIndexController();

			BOKeyIndex<IMaterial, MaterialAssignment>.Handle IBOKeyIndexController<IMaterial, MaterialAssignment>.GetHandle(MaterialAssignment item)
			{
				return item.materialIndexHandle;
			}

			void IBOKeyIndexController<IMaterial, MaterialAssignment>.SetHandle(MaterialAssignment item, BOKeyIndex<IMaterial, MaterialAssignment>.Handle value)
			{
				item.materialIndexHandle = value;
			}

			IMaterial IBOKeyIndexController<IMaterial, MaterialAssignment>.GetKey(MaterialAssignment item)
			{
				MaterialAssignmentDataBuffer dataBuffer = item.DataBuffer;

				// An item without a data buffer is indexed under a null key, and a null key hashes
				// to 0.
				return dataBuffer == null ? null : dataBuffer.Material;
			}

			int IBOKeyIndexController<IMaterial, MaterialAssignment>.GetHashCode(IMaterial key)
			{
				return key == null ? 0 : key.GetHashCode();
			}

			bool IBOKeyIndexController<IMaterial, MaterialAssignment>.Equals(IMaterial x, IMaterial y)
			{
				// Because == on an interface type compares references, two materials are treated
				// as the same key only when they are the same object.
				return x == y;
			}
		}
	}
}
