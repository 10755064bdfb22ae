/*
 * Tracks the import outcome of packages and PBS entries. ImportPackageResult wraps a Package and
 * moves once from undefined to success, skip or fail. On success it also records how many tasks
 * succeeded and whether exceptions occurred, and it collects event recorders along the way.
 * PackageResult and PackageSuccessResult pair a package with a reason or a list of recorders.
 * ImportPBSResult and its factory follow the same success, skip or fail pattern for a single PBS,
 * and ImportPBSResultCollection reports whether any of those PBS results failed and the first
 * failure's reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    //An Import Result can give 3 possible outcomes. 
    //Success, Skip or a Fail.
    public sealed class ImportPackageResult
    {
        /// <summary>
        /// Undefined is the starting state. Each Mark method moves out of it exactly once.
        /// </summary>
        private enum Result
        {
            Undefined,
            Success,
            Skip,
            Fail
        }

        /// <summary>
        /// The package is stored without a null check. A null package makes FailedTasks throw when
        /// it is read.
        /// </summary>
        public ImportPackageResult(Package package)
        {
            this.package = package;
            recorders = new List<IDomainEventRecorder>();
            resultType = Result.Undefined;
        }
        
        //Is the result considered successful? 
        public Package Success
        {
            get
            {
                // Returns null until MarkAsSucceded has run, and null after a skip or a failure.
                if (resultType != Result.Success)
                {
                    return null;
                }

                return package;
            }
        }
        
        //Is the result considered Skip?
        public Package Skipped
        {
            get
            {
                // Returns the package only after MarkAsSkipped. In every other state it returns
                // null.
                if (resultType != Result.Skip)
                {
                    return null;
                }

                return package;
            }
        }
        
        //Is the result considered Fail?
        public Package Failed
        {
            get
            {
                // Returns the package only after MarkAsFailed. In every other state it returns
                // null.
                if (resultType != Result.Fail)
                {
                    return null;
                }

                return package;
            }
        }
        
        //Can be true for success results, opportunistically propagate
        //exceptions within result.
        public bool HasExceptions { get; private set; }
        
        //Of the link tasks, how many were marked as success
        public int SucceededTasks { get; private set; }
        
        //How many tasks failed?
        public int FailedTasks => package.Tasks.Count - SucceededTasks;

        //Succeed package with the option to also mark package as having exceptions
        //and how many tasks did succeded
        public void MarkAsSucceded(int succeededTasks, bool hasExceptions = false)
        {
            // Any second Mark call throws InvalidOperationException. For example, MarkAsSkipped
            // followed by MarkAsSucceded throws, and the result stays skipped. The task count is
            // stored without checking it against the number of tasks in the package.
            if (resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }

            resultType = Result.Success;
            SucceededTasks = succeededTasks;
            HasExceptions = hasExceptions;
        }
        
        //Skip Link
        public void MarkAsSkipped()
        {
            // Same one-time rule. SucceededTasks stays 0 and HasExceptions stays false.
            if (resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }

            resultType = Result.Skip;
        }

        //Report link as failed
        public void MarkAsFailed()
        {
            // Same one-time rule. SucceededTasks stays 0, so FailedTasks equals the package's task
            // count.
            if (resultType != Result.Undefined)
            {
                throw new InvalidOperationException();
            }

            resultType = Result.Fail;
        }

        //Adding a new recorder to the result package
        public void AddRecorder(IDomainEventRecorder recorder)
        {
            // Recorders are accepted in any state, null included, and keep the order in which they
            // were added.
            recorders.Add(recorder);
        }
        
        public IEnumerable<IDomainEventRecorder> GetRecorders()
        {
            return recorders;
        }

        private Result resultType;
        private Package package;
        private IList<IDomainEventRecorder> recorders;
    }

    /// <summary>
    /// Pairs a package with an optional reason. The single-argument constructor leaves Reason null.
    /// </summary>
    public abstract class PackageResult
    {
        protected PackageResult(Package package)
        {
            Package = package;
        }

        protected PackageResult(Package package, string reason)
        {
            Package = package;
            Reason = reason;
        }

        public Package Package { get; private set; }

        public string Reason { get; private set; }

    }

    /// <summary>
    /// The success variant adds a list of event recorders and never sets a reason.
    /// </summary>
    public sealed class PackageSuccessResult : PackageResult
    {
        public PackageSuccessResult(Package package) : base(package)
        {
            recorders = new List<IDomainEventRecorder>();
        }

        public IEnumerable<IDomainEventRecorder> Recorders => this.recorders;

        public void Add(IDomainEventRecorder recorder)
        {
            this.recorders.Add(recorder);
        }

        private IList<IDomainEventRecorder> recorders;
    }

    public sealed class ImportPBSResultCollection
    {
        public ImportPBSResultCollection()
        {
            results = new List<ImportPBSResult>();
        }

        /// <summary>
        /// True as soon as any result has a non-null Failed. An empty collection gives false.
        /// </summary>
        public bool HasFailed => results.Any(r => r.Failed != null);

        /// <summary>
        /// Delegates to the list, so an index outside the range throws ArgumentOutOfRangeException.
        /// </summary>
        public ImportPBSResult this[int index] => results[index];

        public void Add(ImportPBSResult item)
        {
            results.Add(item);
        }

        public IList<ImportPBSResult> GetResults()
        {
            return results;
        }

        /// <summary>
        /// Returns the reason of the first failed result in insertion order. For example, [success,
        /// fail "a", fail "b"] gives "a". It returns null when nothing has failed.
        /// </summary>
        public string GetReason()
        {
            if (!HasFailed)
            {
                return null;
            }

            return results.First(r => r.Failed != null).Reason;
        }

        private IList<ImportPBSResult> results;
    }

    public sealed class ImportPBSResult
    {
        /// <summary>
        /// Used only for success. Skipped, Failed and Reason stay null.
        /// </summary>
        private ImportPBSResult(ProposalManagement.Model.ProposalBreakdownStructure success)
        {
            Success = success;
        }

        private ImportPBSResult(Import.Data.PBSInfo skipped, Import.Data.PBSInfo failed, string reason)
        {
            Skipped = skipped;
            Failed = failed;
            Reason = reason;
        }

        public ProposalManagement.Model.ProposalBreakdownStructure Success { get; private set; }

        public Import.Data.PBSInfo Skipped { get; private set; }

        public Import.Data.PBSInfo Failed { get; private set; }

        public string Reason { get; private set; }

        public static class Factory
        {
            public static ImportPBSResult Success(ProposalManagement.Model.ProposalBreakdownStructure success)
            {
                return new ImportPBSResult(success);
            }

            /// <summary>
            /// When found is given, the passed PBSInfo is changed in place through Update before it
            /// is wrapped, so the caller's object sees the change. With no found value, the info is
            /// left untouched.
            /// </summary>
            public static ImportPBSResult Skip(Import.Data.PBSInfo skipped, string reason, Guid? found = null)
            {
                if (found != null)
                {
                    skipped.Update(found.Value);
                }

                return new ImportPBSResult(skipped, null, reason);
            }

            /// <summary>
            /// Puts the info in Failed and leaves Skipped null. This is the field that HasFailed
            /// and GetReason check.
            /// </summary>
            public static ImportPBSResult Fail(Import.Data.PBSInfo failed, string reason)
            {
                return new ImportPBSResult(null, failed, reason);
            }
        }
    }
}
