/*
 * Hooks that steer a proposal merge. The merge operation asks this controller which tasks to
 * include, what to do with duplicate tasks and products, and whether to keep actuals, and it
 * reports progress and problems back to it. By default every task is included, duplicate tasks and
 * duplicate products are skipped, actuals are skipped, miscellaneous materials are copied and
 * exceptions are rethrown; subclasses override these to prompt or log. The nested copy controller
 * forwards the base copy machinery's exception, duplicate and include calls to the same instance,
 * so one override covers both paths.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using ProPricerException = VALNOTEC.ProPricer.General.ProPricerException;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public class ProposalMergeController
	{
		internal static readonly ProposalMergeController Default = new ProposalMergeController();

		private InternalCopyController copyController;

		public ProposalMergeController()
		{
			copyController = new InternalCopyController(this);
		}

		/// <summary>
		/// Adapter handed to the base copy operation; it only forwards calls to the owning merge
		/// controller.
		/// </summary>
		private class InternalCopyController : MultiTaskCopyController
		{
			private ProposalMergeController mergeController;

			public InternalCopyController(ProposalMergeController mergeController)
			{
				this.mergeController = mergeController;
			}

			public override void OnException(Exception e, ICoreObject source)
			{
				mergeController.OnException(e, source);
			}

			public override void OnDuplicateAdded(ICoreObject source, ICoreObject target)
			{
				mergeController.OnDuplicateAdded(source, target);
			}

			public override bool Include(Task source)
			{
				return mergeController.Include(source);
			}
		}

		internal MultiTaskCopyController CopyController
		{
			get
			{
				return copyController;
			}
		}

		public virtual bool Include(Task source)
		{
			return true;
		}

		public virtual void OnException(Exception e, ICoreObject source)
		{
			// The default rethrows. An override that returns lets the product loop of the merge
			// operation go on with the next item.
			throw e;
		}

		public virtual TaskMergeAction OnDuplicateTask(Task source, Task target, Func<TaskMergeAction, bool> allowedActions)
		{
			return TaskMergeAction.Skip;
		}

		public virtual string GetTargetName(Task source, TaskCollection targetCollection)
		{
			// Names are capped at the length the context allows. If no unique name can be made,
			// the source name is returned unchanged; the merge then throws when that name is
			// already taken.
			var l = Task.NameProperty.GetDescriptor().GetMaxLength(targetCollection.ComponentContext);
			try
			{
				return TaskCopyOperation.GetUniqueName(source.Name, name => targetCollection.Find(name) == null, l);
			}
			catch
			{
				return source.Name;
			}
		}

		public virtual void OnMissingTargetScheduledRateTable()
		{
		}

		public virtual void OnMissingTargetScheduledRate()
		{
		}

		public virtual bool SkipTask(Task source)
		{
			return false;
		}

		/// <summary>
		/// True by default, so actuals are skipped when the operation asks because the target
		/// already has actuals.
		/// </summary>
		public virtual bool SkipActuals()
		{
			return true;
		}

		public virtual bool SkipProduct(ProductAssignment source)
		{
			return false;
		}

		/// <summary>
		/// The default of true leaves an existing product assignment untouched under the
		/// prompt-on-duplicate option.
		/// </summary>
		public virtual bool SkipDuplicateProduct(ProductAssignment source, ProductAssignment target)
		{
			return true;
		}

		public virtual bool CopyMiscMaterials()
		{
			return true;
		}

		public virtual void OnSummaryFieldsMaxNumberReached()
		{
		}

		public virtual void OnBeginProcessItems(int count)
		{
		}

		public virtual void OnBeginProcess(Task source)
		{
		}

		public virtual void OnEndProcess(Task source, Task target = null, bool newTarget = false, TaskMergeAction action = TaskMergeAction.Skip)
		{
		}

		public virtual void OnBeginProcess(MaterialAssignment source)
		{
		}

		public virtual void OnEndProcess(MaterialAssignment source)
		{
		}

		public virtual void OnSkipped(ProductAssignment source)
		{
		}

		public virtual void OnBeginProcess(ProductAssignment source)
		{
		}

		public virtual void OnEndProcess(ProductAssignment source, bool added)
		{
		}

		public virtual void OnBeforeCommit()
		{
		}

		public virtual void OnDuplicateAdded(ICoreObject source, ICoreObject target)
		{
		}
	}
}
