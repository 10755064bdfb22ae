/*
 * Models the outcome of importing one task custom field value. A success carries only the created
 * LocalResourceCustomFieldValue, with no definition id. A skip or a failure carries the source
 * CustomResourceFieldValueInfo and a reason. Each factory method fills one slot and leaves the
 * others null, so the non-null property shows which outcome occurred. The collection keeps the
 * results in the order they were added.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportTaskFieldValueResult
    {
        /// <summary>
        /// Used only for success. Skipped, Failed and Reason stay null.
        /// </summary>
        private ImportTaskFieldValueResult(LocalResourceCustomFieldValue success)
        {
            Success = success;
        }

        /// <summary>
        /// Shared by Skip and Fail. Whichever slot is passed as null marks the outcome.
        /// </summary>
        private ImportTaskFieldValueResult(CustomResourceFieldValueInfo skipped, CustomResourceFieldValueInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public LocalResourceCustomFieldValue Success { get; private set; }

        public CustomResourceFieldValueInfo Skipped { get; private set; }

        public CustomResourceFieldValueInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportTaskFieldValueResult Success(LocalResourceCustomFieldValue success)
            {
                return new ImportTaskFieldValueResult(success);
            }

            /// <summary>
            /// Puts the info in Skipped and leaves Failed null.
            /// </summary>
            public static ImportTaskFieldValueResult Skip(CustomResourceFieldValueInfo skipped, string reason)
            {
                return new ImportTaskFieldValueResult(skipped, null, reason);
            }

            public static ImportTaskFieldValueResult Fail(CustomResourceFieldValueInfo failed, string reason)
            {
                return new ImportTaskFieldValueResult(null, failed, reason);
            }
        }
    }

    /// <summary>
    /// Add does not reject null, and GetResults returns the internal list, not a copy.
    /// </summary>
    public sealed class ImportTaskFieldValueResultCollection
    {
        public ImportTaskFieldValueResultCollection()
        {
            results = new List<ImportTaskFieldValueResult>();
        }

        public void Add(ImportTaskFieldValueResult result)
        {
            this.results.Add(result);
        }

        public IEnumerable<ImportTaskFieldValueResult> GetResults()
        {
            return results;
        }

        private IList<ImportTaskFieldValueResult> results;
    }
}
