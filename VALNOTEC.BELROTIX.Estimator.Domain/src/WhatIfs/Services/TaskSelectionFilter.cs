/*
 * Predicate over TaskFilterData, built either from an explicit task or PBS selection or from a set
 * of tag-filtered tasks. Its Filter method fits the Func<TaskFilterData, bool> shape that the
 * parameter classes take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public sealed class TaskSelectionFilter
	{
		Dictionary<EntityId, Guid> taskSelection;
		Dictionary<EntityId, Guid> pbsSelection;
		Dictionary<EntityId, Guid> tasksFilteredByTags;


		public TaskSelectionFilter(Guid[] taksSelection, Guid[] pbsSelection)
		{
			// Task IDs take priority: when any are given, the PBS selection is ignored. For
			// example, tasks [A] with PBS [P] accepts only task A. Duplicate GUIDs make
			// ToDictionary throw.
			if (taksSelection != null && taksSelection.Length > 0)
			{
				taskSelection = taksSelection.ToDictionary((id) => new EntityId(id));
				return;
			}
			if (pbsSelection != null && pbsSelection.Length > 0)
			{
				this.pbsSelection = pbsSelection.ToDictionary((id) => new EntityId(id));
			}
		}


		public TaskSelectionFilter(Guid[] tasksFilteredByTags)
		{
			// A non-null but empty array still counts as a tag filter and rejects every task,
			// while null leaves every task accepted.
			if(tasksFilteredByTags != null)
			{
				this.tasksFilteredByTags = tasksFilteredByTags.ToDictionary((id) => new EntityId(id));
			}
		}

		public bool HasTaskFilter => taskSelection != null && taskSelection.Count > 0;

		public bool HasPBSFilter => pbsSelection != null && pbsSelection.Count > 0;

		public bool HasFilter => HasTaskFilter || HasPBSFilter;

		public bool HasTagsFilter => tasksFilteredByTags != null;

		public bool Filter(TaskFilterData task)
		{
			if (task == null) return false;
			if (HasFilter)
			{
				if (HasTaskFilter)
				{
					return taskSelection.ContainsKey(task.taskId);
				}
				if (HasPBSFilter)
				{
					return pbsSelection.ContainsKey(task.pbsId);
				}
			}
			return !HasTagsFilter || tasksFilteredByTags.ContainsKey(task.taskId);
		}
	}
}
