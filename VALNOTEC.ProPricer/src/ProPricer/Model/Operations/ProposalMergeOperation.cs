/*
 * Merges one proposal into another. Source tasks, miscellaneous materials and product assignments
 * are copied inside one edit of the target, which is committed at the end or cancelled if an
 * exception escapes. Resource field definitions are reconciled by name first, and summary field
 * definitions are reconciled when the base copy asks for their map. For each task, ResolveTarget
 * picks a TaskMergeAction and PreprocessTask sets the copy options to match. The base copy then
 * consults the overrides here for names, scheduled rates, the spread factor and actuals, with the
 * action field holding the current task's choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core;
using ProPricerException = VALNOTEC.ProPricer.General.ProPricerException;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Operations
{
	internal class ProposalMergeOperation : TaskCopyOperation
	{
		private ProposalMergeOptions mergeOptions;
		private TaskMergeAction action;
		private bool skipActuals;
		private double spreadFactor;
		private MapBuffer<ResourceGroup, Deque<CerTableElement>> resolvedResourceGroups;
		private MapBuffer<ResourceSet, Deque<ResourceSetTableElement>> resolvedResourceSets;
		private bool skipMissingScheduledRates;
		private IEditClient editController;

		/// <summary>
		/// Rejects null or identical proposals and fills in missing options. A default controller
		/// is assigned into the caller's options object itself, not into a copy.
		/// </summary>
		public static void Invoke(Proposal sourceProposal, Proposal targetProposal, ProposalMergeOptions options)
		{
			if (sourceProposal == null)
				throw new ArgumentNullException("sourceProposal");

			if (targetProposal == null)
				throw new ArgumentNullException("targetProposal");

			if (sourceProposal == targetProposal)
				throw new ProPricerException(BOExceptionMessage.Merge_SameSourceAndDestination);

			if (options == null)
				options = new ProposalMergeOptions();

			if (options.Controller == null)
				options.Controller = ProposalMergeController.Default;

			var item = new ProposalMergeOperation(sourceProposal, targetProposal, options);
			item.Execute();
		}

		private TaskCopyOptions copyOptions
		{
			get
			{
				return options;
			}
		}

		/// <summary>
		/// The base gets a fresh TaskCopyOptions, which PreprocessTask resets for each task.
		/// SubtractiveMerge maps to a spread factor of -1 instead of 1, and SpreadFactor passes it
		/// on to the base copy.
		/// </summary>
		private ProposalMergeOperation(Proposal sourceProposal, Proposal targetProposal, ProposalMergeOptions options )
			: base(options.Controller.CopyController, sourceProposal, targetProposal, new TaskCopyOptions())
		{
			mergeOptions = options;
			spreadFactor = options.SubtractiveMerge ? -1 : 1;
			resolvedResourceGroups = new MapBuffer<ResourceGroup, Deque<CerTableElement>>(0);
			resolvedResourceSets = new MapBuffer<ResourceSet, Deque<ResourceSetTableElement>>(0);
		}

		private ProposalMergeController MergeController
		{
			get
			{
				return mergeOptions.Controller;
			}
		}

		/// <summary>
		/// Both proposals are opened and actuals are checked before the edit starts. Resource
		/// fields are resolved before any task is copied. The edit-access scope closes before
		/// OnBeforeCommit, and any exception cancels the whole target edit.
		/// </summary>
		protected override void ExecuteCore()
		{
			// open source and target
			openScope.Open(sourceProposal);
			openScope.Open(targetProposal);

			// query info
			PrepareInfo();

			// Sets skipActuals, which ResolveTarget and KeepActuals read later, so it must run
			// before any task is processed.
			CheckActuals();

			targetProposal.BeginEdit();
			try 
			{
				// The edit context is kept in editController so that CreateTitle can reopen edit
				// access later.
				using ((editController = targetProposal.EditContext).WithEditAccess())
				{
					// reconcile fields
					ResolveResourceFields();

					// ensure that structure is valid
					EnsureCanProceed();

					OnBeginProcess();

					ProcessTasks();

					// amend materials!
					sourceProposal.Materials.EnsureIsLoaded();

					ProcessMiscMaterials();

					ProcessProducts();
				}

				MergeController.OnBeforeCommit();

				// done!
				targetProposal.EndEdit();
			}
			catch
			{
				targetProposal.CancelEdit();
				throw;
			}
		}

		private void ProcessTasks()
		{
			// Takes only regular tasks the controller accepts, ordered by name with the source
			// proposal's task id comparer, so progress and prompts follow that order.
			var items = sourceProposal.Tasks.ItemsToCopy().Regular().Where(MergeController.Include).OrderBy(t => t.Name, sourceProposal.TaskIdSortType.GetSortComparer()).ToList();
			if (items.Count == 0)
				return;

			MergeController.OnBeginProcessItems(items.Count);
			var targetTasks = targetProposal.Tasks;
			foreach (var source in items)
			{
				MergeController.OnBeginProcess(source);

				Task target;
				string targetName;

				// Also sets the action field and the copy options for this task; the local
				// variable action shadows the field.
				var action = PreprocessTask(source, out target, out targetName);
				if (action == TaskMergeAction.Skip)
				{
					MergeController.OnEndProcess(source);
					continue;
				}

				// success marks that target exists and is being edited, so the catch cancels only
				// an edit that was actually started.
				var success = false;
				try
				{
					var newTarget = (target == null);
					if (!newTarget)
						target.BeginEdit();
					else
						target = targetTasks.AddNew(null, new TaskAutoNumbersProvider(targetName));

					success = true;

					if (newTarget && !target.HasName())
						target.Name = targetName;

					// When rate-dependent data is appended to an existing task, the target's
					// period is saved before the copy. If the source period does not include it
					// and the target has resource assignments, the saved period is combined back
					// in afterwards.
					var sourcePeriod = TimePeriod.Undefined;
					var combinePeriod = false;
					if (!newTarget && AppendElements && copyOptions.AnyRateDependent())
					{
						sourcePeriod = target.Period;
						combinePeriod = !source.Period.Includes(sourcePeriod) && target.ResourceAssignments.items.Any();
					}
					
					source.CopyTo(target, copyOptions);

					if (combinePeriod)
						target.CombinePeriod(sourcePeriod);

					target.EndEdit();

					MergeController.OnEndProcess(source, target, newTarget, this.action);
				}
				catch (Exception e)
				{
					if (success)
						target.CancelEdit();

					// Uses the operation's exception handling; if that returns, the loop moves on
					// to the next task.
					OnException(e, source);
				}
			}
		}

		private void ProcessMiscMaterials()
		{
			if (!MergeController.CopyMiscMaterials())
				return;

			// Only materials tied to neither a product nor a task are taken. Each one becomes a
			// new material and is never matched against existing ones.
			var items = sourceProposal.Materials.ItemsToCopy().Where(m => !m.IsProductMaterial() && m.Task == null).OrderBy(m => m.Name).ToList();
			if (items.Count == 0)
				return;

			MergeController.OnBeginProcessItems(items.Count);
			foreach(var source in items)
			{
				MergeController.OnBeginProcess(source);

				source.CopyToCore(targetProposal.Materials.AddNew(null));

				MergeController.OnEndProcess(source);
			}
		}

		private void ProcessProducts()
		{
			// Product assignments are matched by product in PreprocessProduct; the name ordering
			// only sets the processing order.
			var items = sourceProposal.ProductAssignments.ItemsToCopy().OrderBy(p => p.Product.Name).ToList();
			if (items.Count == 0)
				return;

			MergeController.OnBeginProcessItems(items.Count);
			foreach(var source in items)
			{
				MergeController.OnBeginProcess(source);

				ProductAssignment target;
				if (!PreprocessProduct(source, out target))
				{
					MergeController.OnSkipped(source);
					continue;
				}

				var newTarget = (target == null);
				if (newTarget)
					target = targetProposal.ProductAssignments.AddNew(null);
				else
					target.BeginEdit();

				try
				{
					target.Product = source.Product;

					// A new assignment has no root material yet, so one is created for it with
					// ProcessRootAssembly turned off. An existing root is edited and then
					// overwritten from the source root assembly.
					var targetRoot = target.rootMaterial;
					if (targetRoot == null)
					{ 
						target.ProcessRootAssembly = false;
						targetRoot = targetProposal.Materials.AddNewCore(null, target);
					}
					else
						targetRoot.BeginEdit();

					source.RootAssembly.CopyToCore(targetRoot);

					target.EndEdit();
				}
				catch (Exception e)
				{
					// Cancels only this assignment's edit. The controller decides whether to
					// rethrow, and if it returns, OnEndProcess still runs.
					target.CancelEdit();
					MergeController.OnException(e, source);
				}

				MergeController.OnEndProcess(source, newTarget);
			}
		}

		/// <summary>
		/// A text value going into a validated Text field that has a title table is matched to a
		/// title by its text, and a missing title is added to the table. Every other case uses the
		/// base behaviour.
		/// </summary>
		internal override void SetSummaryFieldValue(Task target, SummaryFieldDefinition sourceDefinition, SummaryFieldDefinition targetDefinition, SummaryFieldValue? value)
		{
			if (value.HasValue)
			{ 
				if (value.Value.Type.IsTextValueType() && targetDefinition.DataType == SummaryFieldDataType.Text)
				{
					var titleTable = targetDefinition.TitleTable;
					if (titleTable != null && targetDefinition.Validate)
					{
						var title = value.Value.Title;
						var text = value.Value.ToString();

						var existing = titleTable.Elements.Find(text);
						if (existing == null)
							existing = CreateTitle(titleTable, text, value.Value.Description);

						target.SummaryFields[targetDefinition] = existing;
						return;
					}
				}
			}

			base.SetSummaryFieldValue(target, sourceDefinition, targetDefinition, value);
		}

		private Title CreateTitle(TitleTable targetTable, string text, string description)
		{
			// Adding a title needs edit access on the target again, which is reopened from the
			// stored edit context.
			using (editController.WithEditAccess())
				return CreateTitleCore(targetTable, text, description);
		}

		/// <summary>
		/// The new element is committed with EndEdit, or cancelled if setting the name or
		/// description, or the commit itself, fails.
		/// </summary>
		private Title CreateTitleCore(TitleTable targetTable, string text, string description)
		{
			var item = targetTable.Elements.AddNew(null);
			try
			{
				item.Name = text;
				item.Description = description;
				item.EndEdit();
				return item;
			}
			catch
			{
				item.CancelEdit();
				throw;
			}
		}

		/// <summary>
		/// Lazily yields one source-to-target pair per summary field definition, found by name or
		/// newly created. When enumeration starts, the target's TaskIdMaxLength is raised to the
		/// source's. New definitions stop once the target holds 100: a further new name is left out
		/// of the map, and the controller is told once after the loop. Existing definitions must
		/// have a compatible type, and their text MaxLength is widened. Example: a target with 100
		/// definitions and 3 new source names yields no pairs for those 3.
		/// </summary>
		protected override IEnumerable<SummaryFieldDefinitionMapItem> GetSummaryFieldDefinitionMap()
		{
			if (targetProposal.TaskIdMaxLength < sourceProposal.TaskIdMaxLength)
				targetProposal.TaskIdMaxLength = sourceProposal.TaskIdMaxLength;

			var targetDefinitions = targetProposal.SummaryFieldDefinitions;
			var skippedDefinitions = false;
			foreach(var source in sourceProposal.SummaryFieldDefinitions.items)
			{
				var target = targetDefinitions.Find(source.Name);

				var success = false;
				try
				{
					if (target == null)
					{
						if (targetDefinitions.Count == 100)
						{
							skippedDefinitions = true;
							continue;
						}

						target = targetProposal.SummaryFieldDefinitions.AddNew(null);
						success = true;

						target.Name = source.Name;
						target.DataType = source.DataType;
						if (source.DataType.IsTextValueType())
						{
							target.MaxLength = source.MaxLength;
							target.SortType = source.SortType;

							if (target.DataType == SummaryFieldDataType.Text)
							{ 
								if ((target.TitleTable = source.TitleTable) != null)
									target.Validate = source.Validate;
							}
							else if (target.DataType == SummaryFieldDataType.List && source.DataType == SummaryFieldDataType.List)
							{ 
								if ((target.AddToList = source.AddToList))
									target.PromptToAdd = source.PromptToAdd;
							}

							// Required is carried over only while the target has no tasks yet.
							target.Required = source.Required && TargetProposal.Tasks.CoreCount == 0;
						}
					}
					else
					{ 
						if (!IsCompatible(source.DataType, target.DataType))
							throw new BOException(targetProposal, string.Format(BOExceptionMessage.CannotCopyProposal_SummaryFieldsNotCompatible, source.Name));

						if (source.DataType.IsTextValueType() && target.MaxLength < source.MaxLength)
						{ 
							target.BeginEdit();
							success = true;

							target.MaxLength = source.MaxLength;
						}
					}

					// success means an edit is open. It is committed here and then reset, so the
					// catch does not cancel an edit that was already committed.
					if (success)
					{ 
						target.EndEdit();
						success = false;
					}
				}
				catch (Exception e)
				{
					if (success)
						target.CancelEdit();

					throw e;
				}

				yield return new SummaryFieldDefinitionMapItem { Target = target, Source = source }; 
			}

			if (skippedDefinitions)
				MergeController.OnSummaryFieldsMaxNumberReached();
		}

		/// <summary>
		/// Matches each source resource field definition by name. A missing one is created with the
		/// source's type, decimals or length, and list flags. An existing one must have the same
		/// data type and is widened to the larger decimals or MaxLength. Every source list value
		/// missing from the target list is then added. Any failure cancels that definition's edit
		/// and rethrows, which aborts the merge.
		/// </summary>
		private void ResolveResourceFields()
		{
			foreach (var source in sourceProposal.ResourceFieldDefinitions.items)
			{
				var success = false;
				var target = targetProposal.ResourceFieldDefinitions.Find(source.Name);
				try
				{
					if (target == null)
					{
						target = targetProposal.ResourceFieldDefinitions.AddNew(null);
						success = true;

						target.Name = source.Name;
						if ((target.DataType = source.DataType) == ResourceFieldDataType.Number)
							target.Decimals = source.Decimals;
						else
							target.MaxLength = source.MaxLength;

						// Assigns AddToList and tests the assigned value, so PromptToAdd is copied
						// only when adding to the list is on.
						if (target.AddToList = source.AddToList)
							target.PromptToAdd = source.PromptToAdd;
					}
					else
					{
						if (target.DataType != source.DataType)
							throw new BOException(target, string.Format(BOExceptionMessage.CannotMergeTasks_ResFieldDataTypeDiffers, source.Name));

						target.BeginEdit();
						success = true;

						if (target.DataType == ResourceFieldDataType.Number)
						{
							if (target.Decimals < source.Decimals)
								target.Decimals = source.Decimals;
						}
						else
						{
							if (target.MaxLength < source.MaxLength)
								target.MaxLength = source.MaxLength;
						}
					}

					foreach(var sourceValue in source.ValueList.items)
					{
						var existingValue = target.ValueList.Find(sourceValue.Value);
						if (existingValue == null)
						{
							existingValue = target.ValueList.AddNew(null);

							try
							{
								existingValue.Value = sourceValue.Value;
								existingValue.Description = sourceValue.Description;
								existingValue.EndEdit();
							}
							catch (Exception e)
							{
								existingValue.CancelEdit();
								throw e;
							}
						}

					}

					if (success)
					{ 
						target.EndEdit();
						success = false;
					}
				}
				catch (Exception e)
				{
					if (success)
						target.CancelEdit();

					throw e;
				}
			}
		}

		internal override bool CombinePeriods
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// True only while the current task is being added to or overwriting an existing task, as
		/// read from the action field set by PreprocessTask.
		/// </summary>
		internal override bool AppendElements
		{
			get
			{
				return action == TaskMergeAction.AddToExisting || action == TaskMergeAction.Overwrite;
			}
		}

		internal override double SpreadFactor
		{
			get
			{
				return spreadFactor;
			}
		}

		/// <summary>
		/// A new unique name, capped at 255 characters, is made only when appending and the name is
		/// already taken; otherwise the name is kept.
		/// </summary>
		internal override string GetTargetElementNameCore(string targetName, Func<string, bool> isUnique)
		{
			if (!AppendElements || isUnique(targetName))
				return targetName;

			return GetUniqueName(targetName, isUnique, 255);
		}

		internal override bool KeepActuals
		{
			get
			{
				return skipActuals;
			}
		}

		/// <summary>
		/// skipMissingScheduledRates is shared with ResolveScheduledRate, so after the first notice
		/// from either method neither one notifies the controller again.
		/// </summary>
		internal override void OnMissingTargetScheduledTable<T>(T target)
		{
			if (skipMissingScheduledRates)
				return;

			MergeController.OnMissingTargetScheduledRateTable();
			skipMissingScheduledRates = true;
		}

		/// <summary>
		/// Matches source rates by name in the target's scheduled rate table. Returns null when the
		/// table or the rate is missing, and notifies the controller only on the first missing
		/// rate.
		/// </summary>
		internal override ScheduledRateTableElement ResolveScheduledRate<T>(T target, ScheduledRateTableElement sourceRate)
		{
			if (targetProposal.ScheduledRateTable == null)
				return null;

			var targetRate = targetProposal.ScheduledRateTable.Elements.Find(sourceRate.Name);
			if (targetRate == null && !skipMissingScheduledRates)
			{
				MergeController.OnMissingTargetScheduledRate();
				skipMissingScheduledRates = true;
			}
			return targetRate;
		}

		/// <summary>
		/// Resets every copy option. For AddToExisting it then turns off content, SOW, BOE and
		/// notes, so only the remaining parts are added to the existing task.
		/// </summary>
		internal TaskMergeAction PreprocessTask(Task source, out Task target, out string targetName)
		{
			action = ResolveTarget(source, out target, out targetName);
			copyOptions.SetAll();
			if (action == TaskMergeAction.AddToExisting)
				copyOptions.Content = copyOptions.SOW = copyOptions.BOE = copyOptions.Notes = false;

			return action;
		}

		/// <summary>
		/// A target that uses auto numbers ignores source names that are not valid numbers, leaving
		/// targetName null. Without a match, the result is Replace when a name is known (the task
		/// is created under it) or AddWithNewName when none is, unless PromptOnEach is set and the
		/// controller skips the task. With a match, the Skip option skips. The Replace option
		/// replaces unless actuals are being kept and the target has some. Summary targets prompt
		/// without add or overwrite. AddToExisting adds. Otherwise the controller is asked, without
		/// Replace when actuals on the target are kept.
		/// </summary>
		private TaskMergeAction ResolveTarget(Task source, out Task target, out string targetName)
		{
			var targetTasks = targetProposal.Tasks;

			targetName = source.Name;
			if (targetTasks.NameType.IsAutoNumber() && !AutoNumber.TryGetValue(targetName, out int _))
				targetName = null;

			target = targetName != null ? targetTasks.Find(targetName) : null;

			var option = mergeOptions.TaskMergeOption;
			if (target == null)
			{
				if (option == TaskMergeOption.PromptOnEach && MergeController.SkipTask(source))
					return TaskMergeAction.Skip;

				return targetName != null ? TaskMergeAction.Replace : TaskMergeAction.AddWithNewName;
			}

			if (option == TaskMergeOption.Skip)
				return TaskMergeAction.Skip;

			if (option == TaskMergeOption.Replace)
			{
				if (SkipExistingTarget(target))
					return TaskMergeAction.Skip;

				return TaskMergeAction.Replace;
			}

			if (target.Type == TaskType.Summary)
			{ 
				return ResolveExistingTarget(source, ref target, ref targetName, item 
					=> item != TaskMergeAction.AddToExisting && item != TaskMergeAction.Overwrite);
			}

			if (option == TaskMergeOption.AddToExisting)
				return TaskMergeAction.AddToExisting;
			
			return ResolveExistingTarget(source, ref target, ref targetName, SkipExistingTarget(target) ? 
				(item => item != TaskMergeAction.Replace) : Filters<TaskMergeAction>.Any);
		}

		private bool SkipExistingTarget(Task target)
		{
			return skipActuals && target.Resources.items.AnyActuals();
		}

		/// <summary>
		/// The controller's choice must be in allowedActions, or InvalidOperationException is
		/// thrown. For AddWithNewName, an auto-numbered target clears both name and target so a new
		/// task is added. Otherwise the controller supplies the name: null means skip, and a name
		/// already in use throws.
		/// </summary>
		private TaskMergeAction ResolveExistingTarget(Task source, ref Task target, ref string targetName, Func<TaskMergeAction, bool> allowedActions)
		{
			var action = MergeController.OnDuplicateTask(source, target, allowedActions);
			if (!allowedActions(action))
				throw new InvalidOperationException();

			if (action == TaskMergeAction.AddWithNewName)
			{
				if (targetProposal.Tasks.NameType.IsAutoNumber())
				{
					targetName = null;
					target = null;
				}
				else
				{
					targetName = MergeController.GetTargetName(source, targetProposal.Tasks);
					if (targetName == null)
						return TaskMergeAction.Skip;

					target = targetProposal.Tasks.Find(targetName);
					if (target != null)
						throw new InvalidOperationException();
				}
			}

			return action;
		}

		/// <summary>
		/// Returns whether to copy the product; target is the existing assignment for the same
		/// product, or null. PromptOnEach asks SkipProduct for new products and falls back to
		/// PromptOnDuplicate for existing ones. Skip copies only new products, Replace always
		/// copies, and any other option value throws.
		/// </summary>
		internal bool PreprocessProduct(ProductAssignment source, out ProductAssignment target)
		{
			target = targetProposal.ProductAssignments.Find(source.Product);

			var option = mergeOptions.ProductMergeOption;

			if (option == ProductMergeOption.PromptOnEach)
			{
				if (target != null)
					option = ProductMergeOption.PromptOnDuplicate;
				else
					return !MergeController.SkipProduct(source);
			}
			
			switch (option)
			{
				case ProductMergeOption.Skip:
					return (target == null);
				case ProductMergeOption.Replace:
					return true;
				case ProductMergeOption.PromptOnDuplicate:
					return target == null || !MergeController.SkipDuplicateProduct(source, target);
			}
			
			throw new InvalidOperationException();
		}

		/// <summary>
		/// With Prompt, the controller is asked only when the target already has actuals; otherwise
		/// skipActuals stays at its initial false. Other options map directly: Skip sets it and
		/// anything else clears it.
		/// </summary>
		private void CheckActuals()
		{ 
			if (mergeOptions.ActualsMergeOption == ActualsMergeOption.Prompt)
			{
				if (targetProposal.Tasks.Items().Resources().AnyActuals())
				{
					skipActuals = MergeController.SkipActuals();
					return;
				}
			}
			else
			{ 
				skipActuals = mergeOptions.ActualsMergeOption == ActualsMergeOption.Skip;
			}
		}
	}
}
