using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Task : ICopyProcessor<Task, TaskCopyOptions>
	{
		/// <summary>
		/// Copies this task to a given task.
		/// </summary>
		/// <param name="target">The target.</param>
		public void CopyTo(Task target)
		{
			this.DoCopyTo(target, TaskCopyOptions.Default);
		}

		/// <summary>
		/// Copies this task to a given task.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="options">The options.</param>
		public void CopyTo(Task target, TaskCopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Content takes the task's own data (the target keeps its name; in a copy operation the
		/// summary fields go through the operation's field map). Every other option copies one
		/// kind of assignment: unless elements are appended, the target's assignments of that
		/// kind are removed first. A resource whose name the target already uses follows the
		/// resource duplicate option.
		/// </summary>
		void ICopyProcessor<Task, TaskCopyOptions>.CopyTo(Task target, TaskCopyOptions options)
		{
			TaskCopyOperation operation = target.editContext.GetService<TaskCopyOperation>();

			CopyUtils.EnsureCorrectContext(operation, this, target);
			bool append = CopyUtils.AppendElements(operation);

			if (options.Content)
			{
				var targetName = target.Name;
				var targetPeriod = target.dataBuffer.Period;

				target.ImportContent(ExportContent(), operation != null ? CoreDataFlags.CustomFields : CoreDataFlags.None);
				target.Name = targetName;
				if (CopyUtils.CombinePeriods(operation))
					target.CombinePeriod(targetPeriod);
				operation?.SetSummaryFields(this, target);
			}

			if (options.Resource)
			{
				if (!append)
					target.Resources.DeleteAll();
				foreach (var item in Resources.ItemsToCopy())
					CopyResource(item, target, operation);
			}
			if (options.Groups)
				CopyItems(ResourceGroups.ItemsToCopy(), target.ResourceGroups.DeleteAll, target.ResourceGroups.AddNew, append, operation);
			if (options.ResourceSet)
				CopyItems(ResourceSets.ItemsToCopy(), target.ResourceSets.DeleteAll, target.ResourceSets.AddNew, append, operation);
			if (options.Formula)
				CopyItems(Formulas.ItemsToCopy(), target.Formulas.DeleteAll, target.Formulas.AddNew, append, operation);
			if (options.Travel)
				CopyItems(Travels.ItemsToCopy(), target.Travels.DeleteAll, target.Travels.AddNew, append, operation);
			if (options.Activity)
				CopyItems(Activities.ItemsToCopy(), target.Activities.DeleteAll, target.Activities.AddNew, append, operation);

			if (options.Material)
			{
				if (!append)
				{
					foreach (var item in target.MaterialAssignments.ItemsToCopy().ToArray())
						item.ParentCollection.Delete(x => x == item);
				}
				foreach (var item in MaterialAssignments.ItemsToCopy())
					item.CopyToCore(target.MaterialAssignments.AddNew(null));
			}

			if (options.SOW)
				CopyText(SOW, target.SOW, operation);
			if (options.BOE)
				CopyText(BOE, target.BOE, operation);
			if (options.Notes)
				Notes.CopyTo(target.Notes, options);
		}

		private static void CopyResource(ResourceAssignment item, Task target, TaskCopyOperation operation)
		{
			var copyOptions = ResourceAssignmentCopyOptions.Default;
			var match = target.Resources.Find(item.Name);
			if (match == null)
			{
				match = target.Resources.AddNew();
			}
			else
			{
				var option = operation != null ? operation.ResolveResourceDuplicateOption(match) : TaskCopyResourceDuplicateOption.Overwrite;
				if (option == TaskCopyResourceDuplicateOption.Skip)
					return;
				if (option == TaskCopyResourceDuplicateOption.AddToExisting)
					copyOptions = new ResourceAssignmentCopyOptions { AddToSpread = true };
				match.BeginEdit();
			}

			try
			{
				item.CopyTo(match, copyOptions);
				match.EndEdit();
			}
			catch (Exception exception)
			{
				// A failed assignment copy is rolled back on its own; with an operation present
				// the error is reported to it and the copy goes on with the next assignment.
				match.CancelEdit();
				if (operation == null)
					throw;
				operation.OnException(exception, item);
			}
		}

		private static void CopyItems<T>(IEnumerable<T> items, Action deleteAll, Func<IEditClient, T> addNew, bool append, TaskCopyOperation operation)
			where T : BusinessObject, ICopyable<T>
		{
			if (!append)
				deleteAll();
			foreach (var item in items)
			{
				var target = addNew(null);
				try
				{
					item.CopyTo(target);
					target.EndEdit();
				}
				catch (Exception exception)
				{
					target.CancelEdit();
					if (operation == null)
						throw;
					operation.OnException(exception, item);
				}
			}
		}

		private static void CopyText(SummaryFieldTextElement source, SummaryFieldTextElement target, TaskCopyOperation operation)
		{
			// A text element exists only where the text info keeps one per task.
			if (source == null || target == null)
				return;

			target.BeginEdit();
			try
			{
				source.CopyTo(target);
				target.EndEdit();
			}
			catch (Exception exception)
			{
				target.CancelEdit();
				if (operation == null)
					throw;
				operation.OnException(exception, source);
			}
		}
	}
}
