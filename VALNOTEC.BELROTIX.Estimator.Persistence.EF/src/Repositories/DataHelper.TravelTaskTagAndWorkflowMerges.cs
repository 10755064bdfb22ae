/*
 * Reconciles the entity collections stored on data objects with the matching collections of
 * snapshots, for travels, travel expenses, travel estimates, task custom fields, tags and workflow
 * admins. Every method runs the same three-step merge: index the existing entities by key, then
 * walk the snapshot items, updating matched entities in place and adding new ones built by the
 * Get...Data helpers, and finally remove every entity whose key the snapshot never mentioned.
 * Matched entities are changed rather than replaced, so the existing instances stay in the list. A
 * null collection stays null when the snapshot side is empty; otherwise it is created with the
 * snapshot's count as capacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

using NodaTime;

using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Newtonsoft.Json;
using System.Xml.Serialization;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	public static partial class DataHelper
	{
		private static void MergeLocalResourceCustomFields(TravelData dto, TravelSnapshot snapshot)
		{
			// A null collection means nothing is stored yet, so a list is only created when there
			// is at least one snapshot field to add.
			if (dto.LocalResourceCustomFields == null)
			{
				if (snapshot.Identity.LocalFields.Count == 0)
				{
					return;
				}
				dto.LocalResourceCustomFields = new List<TravelLocalResourceCustomFieldInfoData>(snapshot.Identity.LocalFields.Count);
			}

			var dtoSource = dto.LocalResourceCustomFields;
			var snapshotSource = snapshot.Identity.LocalFields;

			// Keys must be unique in the stored list, because ToDictionary throws
			// ArgumentException on a duplicate key. Each key that is matched below is removed
			// again, so whatever is left at the end is the set of stale entities.
			var dtoSourceDict = dtoSource.ToDictionary(f => f.LocalResourceCustomFieldId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Definition, out var foundDto))
				{
					// Only the chosen value id is copied from a matched field, and it is only
					// assigned when it differs.
					if (foundDto.LocalResourceCustomFieldValueId != source.Value)
					{
						foundDto.LocalResourceCustomFieldValueId = source.Value;
					}
					dtoSourceDict.Remove(source.Definition);
				}
				else
				{
					// A new entity is tied to its travel through snapshot.Id.
					foundDto = GetTravelLocalResourceFieldData(source);
					foundDto.TravelId = snapshot.Id;

					dtoSource.Add(foundDto);
				}
			}

			// This loop walks the dictionary and not the list, so removing from dtoSource while
			// looping is allowed.
			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Expenses are keyed by TravelExpenseId on the entity side and ExpenseId on the snapshot
		/// side. Matched expenses are refreshed through Map, and new ones get the travel id through
		/// GetData.
		/// </summary>
		private static void MergeExpenses(TravelData dto, TravelSnapshot snapshot)
		{
			if (dto.Expenses == null)
			{
				if (snapshot.Expenses.Count == 0)
				{
					return;
				}
				dto.Expenses = new List<TravelExpenseData>(snapshot.Expenses.Count);
			}

			var dtoSource = dto.Expenses;
			var snapshotSource = snapshot.Expenses;

			var dtoSourceDict = dtoSource.ToDictionary(f => f.TravelExpenseId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.ExpenseId, out var foundDto))
				{

					Map(foundDto, source);

					dtoSourceDict.Remove(source.ExpenseId);
				}
				else
				{
					foundDto = GetData(source, snapshot.Id);

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Resource fields of one travel expense, keyed by definition id. Matched rows are updated
		/// through Map.
		/// </summary>
		private static void MergeTravelExpenseResourceFields(TravelExpenseData dto, TravelExpenseSnapshot snapshot)
		{
			if (dto.ResourceFields == null)
			{
				if (snapshot.Identity.ResourceFields.Count == 0)
				{
					return;
				}
				dto.ResourceFields = new List<TravelExpenseResourceFieldInfoData>(snapshot.Identity.ResourceFields.Count);
			}

			var dtoSource = dto.ResourceFields;
			var snapshotSource = snapshot.Identity.ResourceFields;

			var dtoSourceDict = dtoSource.ToDictionary(f => f.ResourceFieldId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Definition, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Definition);
				}
				else
				{
					foundDto = GetTravelExpenseExternalResourceFieldData(source);
					// The travel id comes from the parent expense entity, because the expense
					// snapshot supplies only its own ExpenseId.
					foundDto.TravelId = dto.TravelId;
					foundDto.TravelExpenseId = snapshot.ExpenseId;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Mirrors MergeLocalResourceCustomFields one level down. New rows take both the parent
		/// travel id and the expense id, so they are linked to both owners.
		/// </summary>
		private static void MergeTravelExpenseLocalResourceCustomFields(TravelExpenseData dto, TravelExpenseSnapshot snapshot)
		{
			if (dto.LocalResourceCustomFields == null)
			{
				if (snapshot.Identity.LocalFields.Count == 0)
				{
					return;
				}
				dto.LocalResourceCustomFields = new List<TravelExpenseLocalResourceCustomFieldInfoData>(snapshot.Identity.LocalFields.Count);
			}

			var dtoSource = dto.LocalResourceCustomFields;
			var snapshotSource = snapshot.Identity.LocalFields;

			var dtoSourceDict = dtoSource.ToDictionary(f => f.LocalResourceCustomFieldId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Definition, out var foundDto))
				{
					if (foundDto.LocalResourceCustomFieldValueId != source.Value)
					{
						foundDto.LocalResourceCustomFieldValueId = source.Value;
					}
					dtoSourceDict.Remove(source.Definition);
				}
				else
				{
					foundDto = GetTravelExpenseLocalResourceFieldData(source);
					foundDto.TravelId = dto.TravelId;
					foundDto.TravelExpenseId = snapshot.ExpenseId;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Stores one row per period with a non-zero value, keyed by Period. Example: stored {1: 5,
		/// 2: 3} and source {1: 5, 2: 0, 3: 7} keeps period 1 unchanged, deletes period 2 and adds
		/// period 3.
		/// </summary>
		private static void MergeTravelDiscreteValues(TravelEstimateData dto,
	IDictionary<int, double> sourceList, Guid travelEstimateDataId)
		{
			if (dto.DiscreteValues == null)
			{
				if (sourceList.Count == 0)
				{
					return;
				}

				dto.DiscreteValues = new List<TravelDiscreteValueData>(sourceList.Count);
			}

			var dtoSource = dto.DiscreteValues;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.Period);

			foreach (var source in sourceList)
			{
				// Zero values are skipped without removing their key from the dictionary, so an
				// existing row for a period that is now zero is deleted in the final loop.
				if (source.Value != 0)
				{
					if (dtoSourceDict.TryGetValue(source.Key, out var foundDto))
					{
						// Map is only called when the stored value differs.
						if (foundDto.Value != source.Value)
						{
							Map(foundDto, source);
						}

						dtoSourceDict.Remove(source.Key);
					}
					else
					{
						foundDto = GetTravelDiscreteData(source);
						// New rows are linked to the estimate through the id passed in, not
						// through a property read from dto.
						foundDto.TravelEstimateId = travelEstimateDataId;

						dtoSource.Add(foundDto);
					}
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Estimate expenses are matched on TravelExpenseId against each snapshot's ExpenseId. New
		/// rows get TravelEstimateId from travelEstimateDataId.
		/// </summary>
		private static void MergeTravelEstimateExpenses(TravelEstimateData dto,
		IList<TravelEstimateExpenseSnapshot> sourceList, Guid travelEstimateDataId, Guid travelId)
		{
			if (dto.Expenses == null)
			{
				if (sourceList.Count == 0)
				{
					return;
				}
				dto.Expenses = new List<TravelEstimateExpenseData>(sourceList.Count);
			}

			var dtoSource = dto.Expenses;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TravelExpenseId);

			foreach (var source in sourceList)
			{
				if (dtoSourceDict.TryGetValue(source.ExpenseId, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.ExpenseId);
				}
				else
				{
					foundDto = GetData(source);
					foundDto.TravelEstimateId = travelEstimateDataId;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// The list values of a task custom field definition, keyed by Id. New values point back to
		/// the definition through snapshot.Id.
		/// </summary>
		private static void MergeListValues(TaskCustomFieldDefinitionData dto, TaskCustomFieldDefinitionSnapshot snapshot)
		{

			if (dto.ListValues == null && snapshot.Values.Count == 0)
			{
				return;
			}

			if (dto.ListValues == null)
			{
				dto.ListValues = new List<TaskCustomFieldDefinitionListValueData>(snapshot.Values.Count);
			}

			var dtoSource = dto.ListValues;
			var snapshotSource = snapshot.Values;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.Id);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Id, out var foundDto))
				{
					// Only Name and Description are compared, so Map runs only when one of those
					// two has changed.
					if (foundDto.Name != source.Name || foundDto.Description != source.Description)
					{
						Map(foundDto, source);
					}

					dtoSourceDict.Remove(source.Id);
				}
				else
				{
					foundDto = GetData(source);
					foundDto.TaskCustomFieldDefinitionDataId = snapshot.Id;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Custom field values of a task, keyed by definition id. Matched values are always passed
		/// to Map; new ones get TaskId from the snapshot.
		/// </summary>
		private static void MergeTaskCustomFieldValuesData(TaskData dto, TaskSnapshot snapshot)
		{
			if (dto.TaskCustomFieldValues == null && snapshot.TaskCustomFieldValues.Count == 0)
			{
				return;
			}

			if (dto.TaskCustomFieldValues == null)
			{
				dto.TaskCustomFieldValues = new List<TaskCustomFieldValueData>(snapshot.TaskCustomFieldValues.Count);
			}

			var dtoSource = dto.TaskCustomFieldValues;
			var snapshotSource = snapshot.TaskCustomFieldValues;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TaskCustomFieldDefinitionId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Definition, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Definition);
				}
				else
				{
					foundDto = GetData(source);
					foundDto.TaskId = snapshot.Id;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Three of the MergeTagInfos overloads, for proposal, PBS and task components, differ only
		/// in entity type and factory. Each keys tags by TagId and sets ComponentId on new tags
		/// from the owning entity's Id.
		/// </summary>
		private static void MergeTagInfos(ProposalTaggableComponentData dto, TaggableComponentSnapshot snapshot)
		{
			if (dto.Tags == null && snapshot.Tags.Count == 0)
			{
				return;
			}

			if (dto.Tags == null)
			{
				dto.Tags = new List<ProposalTagInfoData>(snapshot.Tags.Count);
			}

			var dtoSource = dto.Tags;
			var snapshotSource = snapshot.Tags;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TagId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Tag, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Tag);
				}
				else
				{
					foundDto = GetData(source);
					foundDto.ComponentId = dto.Id;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		private static void MergeTagInfos(PBSTaggableComponentData dto, TaggableComponentSnapshot snapshot)
		{
			if (dto.Tags == null && snapshot.Tags.Count == 0)
			{
				return;
			}

			if (dto.Tags == null)
			{
				dto.Tags = new List<PBSTagInfoData>(snapshot.Tags.Count);
			}

			var dtoSource = dto.Tags;
			var snapshotSource = snapshot.Tags;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TagId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Tag, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Tag);
				}
				else
				{
					// The PBS factory is used here, so the new tag has the PBSTagInfoData type
					// that this list holds.
					foundDto = GetPBSData(source);
					foundDto.ComponentId = dto.Id;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		private static void MergeTagInfos(TaskTaggableComponentData dto, TaggableComponentSnapshot snapshot)
		{
			if (dto.Tags == null && snapshot.Tags.Count == 0)
			{
				return;
			}

			if (dto.Tags == null)
			{
				dto.Tags = new List<TaskTagInfoData>(snapshot.Tags.Count);
			}

			var dtoSource = dto.Tags;
			var snapshotSource = snapshot.Tags;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TagId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Tag, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Tag);
				}
				else
				{
					foundDto = GetTaskData(source);
					foundDto.ComponentId = dto.Id;

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// User tags follow the same merge, but a new tag gets no owner id here; it keeps whatever
		/// GetUserTagData sets.
		/// </summary>
		private static void MergeTagInfos(UserTaggableData dto, TaggableUserSnapshot snapshot)
		{
			if (dto.Tags == null && snapshot.Tags.Count == 0)
			{
				return;
			}

			if (dto.Tags == null)
			{
				dto.Tags = new List<UserTagInfoData>(snapshot.Tags.Count);
			}

			var dtoSource = dto.Tags;
			var snapshotSource = snapshot.Tags;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.TagId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.Tag, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.Tag);
				}
				else
				{
					foundDto = GetUserTagData(source);

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}

		/// <summary>
		/// Admins are keyed by UserId against each snapshot entry's User. New admin rows get no
		/// workflow id here, only what GetData sets.
		/// </summary>
		private static void MergeWorkflowAdmins(WorkflowData dto, WorkflowSnapshot snapshot)
		{
			// AdminUsers is counted with the LINQ Count() method, so the sequence can be
			// enumerated once for this check, again for the capacity and again in the loop.
			if (dto.WorkflowAdmins == null && snapshot.AdminUsers.Count() == 0)
			{
				return;
			}

			if (dto.WorkflowAdmins == null)
			{
				dto.WorkflowAdmins = new List<WorkflowAdminData>(snapshot.AdminUsers.Count());
			}

			var dtoSource = dto.WorkflowAdmins;
			var snapshotSource = snapshot.AdminUsers;

			var dtoSourceDict = dtoSource.ToDictionary(v => v.UserId);

			foreach (var source in snapshotSource)
			{
				if (dtoSourceDict.TryGetValue(source.User, out var foundDto))
				{
					Map(foundDto, source);

					dtoSourceDict.Remove(source.User);
				}
				else
				{
					foundDto = GetData(source);

					dtoSource.Add(foundDto);
				}
			}

			foreach (var currentItem in dtoSourceDict)
			{
				dtoSource.Remove(currentItem.Value);
			}
		}
	}
}
