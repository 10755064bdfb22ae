/*
 * Models the outcome of importing one resource custom field value. A success carries the created
 * LocalResourceCustomFieldValue together with the id of its field definition. A skip or a failure
 * carries the source CustomResourceFieldValueInfo and a reason text. Each factory method fills one
 * outcome slot and leaves the other slots null, so callers tell the outcomes apart by which
 * property is non-null. The collection class gathers these results in the order they are added.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportResourceFieldValueResult
    {
        /// <summary>
        /// Used only for success. Skipped, Failed and Reason stay null.
        /// </summary>
        private ImportResourceFieldValueResult(LocalResourceCustomFieldValue success, EntityId definition)
        {
            Success = success;
            Definition = definition;
        }

        /// <summary>
        /// Shared by Skip and Fail. The factory passes null for the slot that does not apply, and
        /// that null is how the two outcomes are told apart.
        /// </summary>
        private ImportResourceFieldValueResult(CustomResourceFieldValueInfo skipped, CustomResourceFieldValueInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public LocalResourceCustomFieldValue Success { get; private set; }

        public EntityId Definition { get; private set; }

        public CustomResourceFieldValueInfo Skipped { get; private set; }

        public CustomResourceFieldValueInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportResourceFieldValueResult Success(LocalResourceCustomFieldValue success, EntityId definition)
            {
                return new ImportResourceFieldValueResult(success, definition);
            }

            /// <summary>
            /// Puts the info in Skipped and leaves Failed null.
            /// </summary>
            public static ImportResourceFieldValueResult Skip(CustomResourceFieldValueInfo skipped, string reason)
            {
                return new ImportResourceFieldValueResult(skipped, null, reason);
            }

            /// <summary>
            /// Puts the info in Failed and leaves Skipped null.
            /// </summary>
            public static ImportResourceFieldValueResult Fail(CustomResourceFieldValueInfo failed, string reason)
            {
                return new ImportResourceFieldValueResult(null, failed, reason);
            }
        }
    }

    /// <summary>
    /// Collects results in the order added. Add does not check for null, and GetResults returns the
    /// internal list itself.
    /// </summary>
    public sealed class ImportResourceFieldValueResultCollection
    {
        public ImportResourceFieldValueResultCollection()
        {
            results = new List<ImportResourceFieldValueResult>();
        }

        public void Add(ImportResourceFieldValueResult result)
        {
            this.results.Add(result);
        }

        public IEnumerable<ImportResourceFieldValueResult> GetResults()
        {
            return results;
        }
        
        private IList<ImportResourceFieldValueResult> results;
    }
}
