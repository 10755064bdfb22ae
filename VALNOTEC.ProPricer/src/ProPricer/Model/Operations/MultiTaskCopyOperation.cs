/*
 * Copies tasks from one proposal into another, or within the same one, by passing the source,
 * target, options and controller to a TaskCopyOperation. A MultiTaskCopyController subclass steers
 * the copy: which tasks are included, their target names, whether to overwrite, progress
 * callbacks, exception handling and how duplicate resource assignments are resolved. Set Options
 * and Controller before calling Execute.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public class MultiTaskCopyOperation
    {
        private Proposal source = null;
        private Proposal target = null;
        private MultiTaskCopyController controller = null;

        public Proposal Source { get { return source; } set { source = value; } }
        /// <summary>
        /// Without an explicit target, tasks are copied into the source proposal itself.
        /// </summary>
        public Proposal Target { get { return target ?? source; } set { target = value; } }
        public readonly TaskCopyOptions Options = new TaskCopyOptions();
        public MultiTaskCopyController Controller { get { return controller ?? MultiTaskCopyController.Default; } set { controller = value; } }

        public void Execute()
        {
            // Only the source is required, because Target and Controller fall back to the source
            // and the default controller.
            if (source == null) throw new ArgumentNullException("Source");

            TaskCopyOperation operation = new TaskCopyOperation(Controller, Source, Target, Options);
            operation.Execute();
        }
    }

    public class MultiTaskCopyController
    {
        public static readonly MultiTaskCopyController Default = new MultiTaskCopyController();

        public virtual bool Include(Task source) { return true; }
        public virtual string GetTargetName(Task source) { return source.Name; }
        public virtual bool ShouldOverwrite(Task target) { return true; }

        public virtual void OnBeginProcess(Int32 taskCount) { }
        public virtual void OnBeginProcess(Task source) { }
        public virtual void OnBeforeCommit(Task target) { }
        public virtual void OnEndProcess(Task source) { }
        public virtual void OnBeforeCommit() { }

        /// <summary>
        /// By default every exception is rethrown rather than handled. An override can choose
        /// otherwise.
        /// </summary>
        public virtual void OnException(Exception e, ICoreObject source) { throw e; }
        public virtual void OnDuplicateAdded(ICoreObject source, ICoreObject target) { }
        /// <summary>
        /// The default answer is to overwrite without asking.
        /// </summary>
        public virtual TaskCopyResourceDuplicateOption PromptForResourceDuplicateOption(ResourceAssignment target) { return TaskCopyResourceDuplicateOption.Overwrite; }
    }
}
