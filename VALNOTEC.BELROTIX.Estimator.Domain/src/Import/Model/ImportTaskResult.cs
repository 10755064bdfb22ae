/*
 * Models the outcome of importing one task. A success carries the created Task, while a skip or a
 * failure carries the source TaskInfo and a reason text. Each factory method fills one slot and
 * leaves the others null, so the non-null property identifies the outcome.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportTaskResult
    {
        private ImportTaskResult(Task success)
        {
            Success = success;
        }

        /// <summary>
        /// Shared by Skip and Fail. The slot passed as null marks which of the two outcomes this
        /// is.
        /// </summary>
        private ImportTaskResult(TaskInfo skipped, TaskInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public Task Success { get; private set; }

        public TaskInfo Skipped { get; private set; }

        public TaskInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportTaskResult Success(Task success)
            {
                return new ImportTaskResult(success);
            }

            public static ImportTaskResult Skip(TaskInfo skipped, string reason)
            {
                return new ImportTaskResult(skipped, null, reason);
            }

            public static ImportTaskResult Fail(TaskInfo failed, string reason)
            {
                return new ImportTaskResult(null, failed, reason);
            }
        }
    }
}
