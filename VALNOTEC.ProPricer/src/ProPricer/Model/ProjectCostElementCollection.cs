/*
 * Holds a project's cost elements in a kept order and maintains each element's mappings to project
 * items. When an item is deleted, the removed mappings are collected, and if there are any, an
 * undo command that restores them is pushed onto the transaction. Detaching removes mappings
 * without any undo.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	// ProjectCostElementCollection
	public sealed class ProjectCostElementCollection : Core.EntityModels.UniqueNamedEntity<Project, ProjectCostElementCollection, ProjectCostElement, ProjectCostElementData, ProjectCostElementDataBuffer, BOEditContext<ProjectCostElementDataBuffer>>.BMCollection
	{
		private ProjectCostElementCollection() { }

		protected override bool KeepItemOrder() { return true; }

		public void UpdateOrder(Func<ProjectCostElement, Int32> provider) { UpdateItemOrder(provider); }

		internal void OnDeleting(ProjectItem target, Transaction transaction)
		{
			// Pairs each cost element with the mapping set removed for the target, so undo can put
			// back exactly what was taken.
			DequeBuffer<KeyValuePair<ProjectCostElement, SetBuffer<Int32>>> deleteSet = new DequeBuffer<KeyValuePair<ProjectCostElement, SetBuffer<Int32>>>(0);
			foreach (ProjectCostElement costElement in items)
			{
				SetBuffer<Int32> mappings;
				if (costElement.DataBuffer.Mappings.Remove(target, out mappings))
					deleteSet.Add(KeyValuePair.Create(costElement, mappings));
			}
			// No command is pushed when no cost element had a mapping for the target.
			if (deleteSet.Count == 0) return;

			transaction.Push(new UndoDeleteMappingsCommand(target) { deleteSet = deleteSet }, false);
		}

		/// <summary>
		/// Removes the target's mappings from every cost element and records nothing for undo.
		/// </summary>
		internal void OnDetached(ProjectItem target)
		{
			foreach (ProjectCostElement costElement in items)
				costElement.DataBuffer.Mappings.Remove(target);
		}

		sealed class UndoDeleteMappingsCommand : UndoCommand<ProjectItem>
		{
			public DequeBuffer<KeyValuePair<ProjectCostElement, SetBuffer<Int32>>> deleteSet;

			public UndoDeleteMappingsCommand(ProjectItem target) : base(target)
			{ }

			/// <summary>
			/// Re-adds each saved mapping set to its cost element under the same target item.
			/// </summary>
			public override void Execute()
			{
				foreach (KeyValuePair<ProjectCostElement, SetBuffer<Int32>> item in deleteSet)
					item.Key.DataBuffer.Mappings.Add(target, item.Value);
			}
		}
	}
}
