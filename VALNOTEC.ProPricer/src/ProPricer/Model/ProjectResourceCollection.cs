/*
 * Keeps a project's resources in a preserved order and clears their mappings to a project item
 * when that item goes away. On deletion each resource's mapping set for the item is removed and
 * kept, and one undo command that restores them is pushed on the transaction. On detachment the
 * mappings are removed with nothing kept for undo.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using static VALNOTEC.ProPricer.Model.Core.Extensions;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	//--------------------------------------------------------------------------

	public sealed class ProjectResourceCollection
	: UniqueNamedEntity<Project, ProjectResourceCollection, ProjectResource,
		ProjectResourceData, ProjectResourceDataBuffer,
		BOEditContext<ProjectResourceDataBuffer>>
	.BMCollection
	{
		//----------------------------------------------------------------------
		// == Constructors
		//----------------------------------------------------------------------

		ProjectResourceCollection() {}

		//----------------------------------------------------------------------

		protected override bool KeepItemOrder() => true;

		//----------------------------------------------------------------------

		public void UpdateOrder(Func<ProjectResource, int> provider) => UpdateItemOrder(provider);

		//----------------------------------------------------------------------

		internal void OnDeleting(ProjectItem target, Transaction transaction)
		{
			// Collects each resource together with the mapping set removed from it, so undo can
			// restore exactly those sets.
			var deleteSet = new DequeBuffer<KeyValuePair<ProjectResource, SetBuffer<EntityId>>>(0);

			foreach (var item in this.items)
			{
				// The removed set comes back through the out parameter and is kept only when the
				// resource had a mapping for the target.
				if (item.DataBuffer.Mappings.Remove(target, out var sourceIdSet))
				{
					deleteSet.Add(KeyValuePair.Create(item, sourceIdSet));
				}
			}

			// No undo command is pushed when no resource had a mapping.
			if (deleteSet.Count == 0)
				return;

			transaction.Push(new UndoDeleteMappingsCommand(target) {deleteSet = deleteSet}, false);
		}

		//----------------------------------------------------------------------

		internal void OnDetached(ProjectItem target)
		{
			foreach (var item in this.items)
			{
				// Removal is unconditional here and records nothing.
				item.DataBuffer.Mappings.Remove(target);
			}
		}

		//----------------------------------------------------------------------

		sealed class UndoDeleteMappingsCommand : UndoCommand<ProjectItem>
		{
			/// <summary>
			/// Filled by OnDeleting with the resources and their removed mapping sets.
			/// </summary>
			public DequeBuffer<KeyValuePair<ProjectResource, SetBuffer<EntityId>>> deleteSet;

			public UndoDeleteMappingsCommand(ProjectItem target) : base(target) {}

			public override void Execute()
			{
				foreach (var kvp in this.deleteSet)
				{
					// Undo puts each saved set back under the same project item for its resource.
					kvp.Key.DataBuffer.Mappings.Add(target, kvp.Value);
				}
			}
		}
	}
}
