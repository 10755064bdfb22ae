/*
 * Manages the notes-with-attachments object of each Task through its notes field. Its Loader is
 * queued by TaskManager.LoadCollection and creates a TaskNotes for every notes record, attaching
 * it to the task that has the record's id.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class TaskNotesManager : NotesWithAttachmentsManager<Task, TaskNotes>
	{
		protected override ref TaskNotes GetItemRef(Task parent) => ref parent.notes;

		internal BOLoader PrepareLoader(TaskManager parentManager, DataContainer<DataRecord<NotesWithAttachmentsData>> dataSet)
		{
			return new Loader(parentManager, dataSet);
		}

		private class Loader : BOLoader
		{
			private readonly TaskManager parentManager;
			private readonly DataContainer<DataRecord<NotesWithAttachmentsData>> dataSet;

			public Loader(TaskManager parentManager, DataContainer<DataRecord<NotesWithAttachmentsData>> dataSet)
			{
				this.parentManager = parentManager;
				this.dataSet = dataSet;
			}

			protected override void ExecuteCore()
			{
				foreach (var dr in dataSet)
				{
					// The record id is the owning task's id. The task is resolved through the task
					// manager, and its notes field is then replaced by the newly initialized
					// object.
					var task = parentManager.TryResolve(dr.Id, false);
					var target = DefaultFactory<TaskNotes>.CreateInstance();
					target.Initialize(task, dr.Data);
					task.notes = target;
				}
			}
		}
	}
}
