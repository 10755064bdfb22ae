/*
 * Holds the notes and attachments that belong to a Task and supplies the two hooks the notes base
 * class needs: the update command for a change and the storage category for the content. The
 * public CopyTo overloads pass to DoCopyTo, using CopyOptions.Default when no options are given.
 * The explicit ICopyProcessor CopyTo does the copy: it checks both notes share the right copy
 * context, exports this content, prepares its attachments as copies and imports the result into
 * the target.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using System.Collections.Generic;

	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using static VALNOTEC.ProPricer.Data.Core.Modification;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Operations;

    #region TaskNotes

    public sealed class TaskNotes : NotesWithAttachments<Task, TaskNotes>, ICopyable<TaskNotes>, ICopyProcessor<TaskNotes, CopyOptions>
    {
        internal TaskNotes() { }

        internal override Modification GetUpdateCommand(NotesWithAttachmentsData data)
        {
            return new NotesWithAttachmentsUpdate<TaskNotes, Task, TaskData>(this.id, data);
        }

        internal override LobCategory GetLobCategory()
        {
            return LobCategory.TaskNotes;
        }

        #region ICopyable<TaskNotes> Members

        public void CopyTo(TaskNotes target)
        {
            this.CopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(TaskNotes target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<TaskNotes, CopyOptions>.CopyTo(TaskNotes target, CopyOptions options)
        {
            // Without the Content option the target is left untouched, so a copy that excludes
            // content keeps the target's existing notes.
            if (!options.Content)
            {
                return;
            }

            CopyUtils.EnsureCorrectContext(target.editContext.GetService<TaskCopyOperation>(), this, target);

            NotesWithAttachmentsData source = this.ExportContent();

            // Attachments are prepared as copies before import, so the target receives copied
            // attachments rather than the source's own.
            source.Attachments.InitializeCopy();

            target.ImportContent(source, CoreDataFlags.None);
        }
        #endregion
    }
    #endregion
}
