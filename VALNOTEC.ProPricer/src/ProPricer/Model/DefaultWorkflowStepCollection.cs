/*
 * Holds the default workflow steps in a fixed order. When a step is added, it is placed ahead of a
 * trailing complete step. Reordering leaves predefined steps in place, and name lookups can be
 * narrowed to user-defined steps.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;

	public sealed class DefaultWorkflowStepCollection : UniqueNamedEntity<ProposalDefaults, DefaultWorkflowStepCollection, DefaultWorkflowStep, DefaultWorkflowStepData, DefaultWorkflowStepDataBuffer, BOEditContext<DefaultWorkflowStepDataBuffer>>.BMCollection
	{
		private DefaultWorkflowStepCollection() { }

		internal new DefaultWorkflowStepManager Manager
		{
			get { return (DefaultWorkflowStepManager)base.Manager; }
		}

		protected override bool KeepItemOrder()
		{
			return true;
		}

		protected override void CoreAddItem(DefaultWorkflowStep item)
		{
			// This applies only to an item with no index yet, in a collection with more than one
			// item whose last item is a complete step. For example, with 3 items ending in a
			// complete step, the new item gets index 2, the slot the last step holds.
			if (item.index < 0 && items.Count > 1 && items.GetAtBack().type.IsComplete())
				item.index = items.Count - 1;

			base.CoreAddItem(item);
		}

		public void UpdateOrder(Func<DefaultWorkflowStep, int> provider)
		{
			UpdateItemOrder(provider);
		}

		protected override bool IsFixedOrder(DefaultWorkflowStep item)
		{
			// Predefined steps keep their positions when UpdateOrder reorders the collection.
			return item.Type.IsPredefined();
		}

		internal DefaultWorkflowStep FindUserDefined(string name)
		{
			// Several steps can share a name, because predefined ones skip the unique-key rule.
			// The first user-defined match is returned, or null if there is none.
			foreach (DefaultWorkflowStep item in nameIndex.FindAll(name))
			{
				if (item.Type.IsUserDefined())
					return item;
			}

			return null;
		}
	}
}
