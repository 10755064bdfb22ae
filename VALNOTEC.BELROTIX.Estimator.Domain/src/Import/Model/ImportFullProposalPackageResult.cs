using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents a result for an import full proposal package execution on a single PBS
    /// </summary>
    public sealed class ImportFullProposalPackageResult
    {
        /// <summary>
        /// Initializes a new instance of package result with the package used by
        /// </summary>
        /// <param name="package">The package associated with this result</param>
        public ImportFullProposalPackageResult(ImportFullProposalPackage package)
        {
            // The package is not checked for null; FailedTasks would then throw when it reads
            // package.Tasks.
            this.package = package;
            this.recorders = new List<IDomainEventRecorder>();
            // The result starts Undefined, so Success, Skipped and Failed all return null until
            // one Mark method is called.
            this.resultType = Result.Undefined;
        }
        /// <summary>
        /// Gets the imported package with success
        /// </summary>
        public ImportFullProposalPackage Success
        {
            get
            {
                // Only one of Success, Skipped or Failed can return the package, because
                // resultType holds a single value.
                return this.resultType != Result.Success ? null : package;
            }
        }
        /// <summary>
        /// Gets the skipped package
        /// </summary>
        public ImportFullProposalPackage Skipped
        {
            get
            {
                return this.resultType != Result.Skip ? null : package;
            }
        }
        /// <summary>
        /// Gets the imported package with failures
        /// </summary>
        public ImportFullProposalPackage Failed
        {
            get
            {
                return this.resultType != Result.Fail ? null : package;
            }
        }
        /// <summary>
        /// Gets if there are exceptions
        /// </summary>
        public bool HasExceptions
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the count of tasks completed
        /// </summary>
        public int SucceededTasks
        {
            get;
            private set;
        }
        /// <summary>
        /// Gets the count of tasks not completed
        /// </summary>
        public int FailedTasks
        {
            get
            {
                // Derived count: with 10 tasks in the package and 7 succeeded, this returns 3.
                // Before MarkAsSucceded it returns every task, since SucceededTasks is 0.
                return this.package.Tasks.Count - SucceededTasks;
            }
        }
        /// <summary>
        /// Marks the package imported as completed
        /// </summary>
        public void MarkAsSucceded(int succeededTasks, bool hasExceptions = false)
        {
            // The result can be marked only once; a second Mark call of any kind throws, so the
            // outcome can never be overwritten.
            if (this.resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }
            this.resultType = Result.Success;
            this.SucceededTasks = succeededTasks;
            // A package can succeed and still be flagged as having exceptions; the two are kept
            // apart.
            this.HasExceptions = hasExceptions;
        }
        /// <summary>
        /// Marks the package imported as skipped
        /// </summary>
        public void MarkAsSkipped()
        {
            if (this.resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }
            // A skipped package leaves SucceededTasks at 0, so FailedTasks reports every task in
            // the package.
            this.resultType = Result.Skip;
        }
        /// <summary>
        /// Marks the package imported as failed
        /// </summary>
        public void MarkAsFailed()
        {
            if (this.resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }
            // A failed package also leaves SucceededTasks at 0, so FailedTasks equals the package
            // task count.
            this.resultType = Result.Fail;
        }
        /// <summary>
        /// Adds a recorder to the package result
        /// </summary>
        /// <param name="recorder">The event recorder</param>
        public void AddRecorder(IDomainEventRecorder recorder)
        {
            // Recorders can be added in any state, including after marking; null entries are not
            // rejected.
            recorders.Add(recorder);
        }
        /// <summary>
        /// Gets all recorders associated to this result
        /// </summary>
        /// <returns>The collection of recorders</returns>
        public IEnumerable<IDomainEventRecorder> GetRecorders()
        {
            // The inner list itself is returned, so recorders added later show up through an
            // enumeration already handed out.
            return recorders;
        }
        // internal data
        private Result resultType;
        private ImportFullProposalPackage package;
        private IList<IDomainEventRecorder> recorders;
        // represents the type of result
        private enum Result
        {
            /// <summary>
            /// Undefined is the default value and the only state from which a Mark method may
            /// proceed.
            /// </summary>
            Undefined,
            Success,
            Skip,
            Fail
        }
    }
}
