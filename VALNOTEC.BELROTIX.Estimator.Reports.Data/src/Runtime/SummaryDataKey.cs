/*
 * Identifies the rows of a summary report: each estimate record becomes either a PBS-level key or
 * a task-level key, chosen by the grouping parameter in Create. The abstract base exposes name,
 * SOW, BOE and PBS through public methods that forward to protected Core overrides. It seals
 * Equals, GetHashCode and ToString, so subclasses define identity only through EqualsCore and
 * GetHashCodeCore. Because identity is an Id, records that share a PBS or a task produce equal
 * keys, and SummaryDataKeyComparer sorts keys by name.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    /// <summary>
    /// Equality holds only within one subclass: a PBS key never equals a task key, even for the
    /// same PBS, because each EqualsCore rejects the other type.
    /// </summary>
    public abstract class SummaryDataKey : IEquatable<SummaryDataKey>
    {
        protected abstract String GetNameCore();
        protected abstract String GetSOWCore(Boolean isPBSLevelText);
        protected abstract String GetBOECore(Boolean isPBSLevelText);
        protected abstract ProposalBreakdownStructure GetPBSCore();

        protected abstract bool EqualsCore(SummaryDataKey other);
        protected abstract Int32 GetHashCodeCore();
        protected abstract String ToStringCore();

        /// <summary>
        /// With PBS grouping the key wraps only source.PBS, so two records under the same PBS yield
        /// equal keys; otherwise the whole record is kept and identity comes from its task.
        /// </summary>
        public static SummaryDataKey Create(ProposalEstimateData source, TaskGroupingParameter taskGroupingParameter)
        {
            if (taskGroupingParameter.IsPBS)
            {
                return new PBSSummaryDataKey(source.PBS);
            }
            else
            {
                return new TaskSummaryDataKey(source);
            }
        }

        public String GetName()
        {
            return this.GetNameCore();
        }
        /// <summary>
        /// isPBSLevelText matters only for task keys, where true reads the PBS text instead of the
        /// task's; PBS keys return their PBS text either way.
        /// </summary>
        public String GetSOW(Boolean isPBSLevelText)
        {
            return this.GetSOWCore(isPBSLevelText);
        }
        public String GetBOE(Boolean isPBSLevelText)
        {
            return this.GetBOECore(isPBSLevelText);
        }
        public ProposalBreakdownStructure GetPBS()
        {
            return this.GetPBSCore();
        }

        /// <summary>
        /// An argument that is not a SummaryDataKey becomes null here, and each EqualsCore shown
        /// turns null into false.
        /// </summary>
        public sealed override Boolean Equals(object obj)
        {
            return this.Equals(obj as SummaryDataKey);
        }
        public Boolean Equals(SummaryDataKey other)
        {
            return this.EqualsCore(other);
        }
        public sealed override Int32 GetHashCode()
        {
            return this.GetHashCodeCore();
        }
        public sealed override String ToString()
        {
            return this.ToStringCore();
        }
    }

    public class PBSSummaryDataKey : SummaryDataKey
    {
        public PBSSummaryDataKey(ProposalBreakdownStructure pbs)
        {
            this.PBS = pbs;
        }

        public ProposalBreakdownStructure PBS { get; }

        protected override string GetNameCore()
        {
            return this.PBS.Name;
        }

        protected override string GetSOWCore(Boolean isPBSLevelText)
        {
            return this.PBS.SOW;
        }

        protected override string GetBOECore(Boolean isPBSLevelText)
        {
            return this.PBS.BOE;
        }
        protected override ProposalBreakdownStructure GetPBSCore()
        {
            return this.PBS;
        }


        /// <summary>
        /// Two PBS keys are equal when their PBS Ids match, whatever their names; GetHashCodeCore
        /// hashes the same Id, so equal keys land in the same bucket of hashed collections.
        /// </summary>
        protected override bool EqualsCore(SummaryDataKey other)
        {
            var target = other as PBSSummaryDataKey;
            if (target == null)
                return false;
            return this.PBS.Id == target.PBS.Id;
        }
        protected override int GetHashCodeCore()
        {
            return this.PBS.Id.GetHashCode();
        }
        protected override string ToStringCore()
        {
            return $"PBS: {this.PBS.Name}";
        }
    }

    public class TaskSummaryDataKey : SummaryDataKey
    {
        public TaskSummaryDataKey(VALNOTEC.BELROTIX.Estimator.Reports.Data.Model.ProposalEstimateData source)
        {
            this.Source = source;
        }

        public ProposalEstimateData Source { get; }
        public VALNOTEC.BELROTIX.Estimator.Reports.Data.Model.Task Task { get { return Source.Task; } }
        public ProposalBreakdownStructure PBS { get { return Source.PBS; } }


        protected override string GetNameCore()
        {
            return this.Task?.Name ?? String.Empty;
        }

        /// <summary>
        /// Example: with isPBSLevelText false and no task, Task?.SOW is null and the result is the
        /// empty string; with true, the PBS SOW is used, and a null value also falls back to empty.
        /// </summary>
        protected override string GetSOWCore(Boolean isPBSLevelText)
        {
            return (!isPBSLevelText ? this.Task?.SOW : this.PBS.SOW) ?? String.Empty;
        }

        protected override string GetBOECore(Boolean isPBSLevelText)
        {
            return (!isPBSLevelText ? this.Task?.BOE : this.PBS.BOE) ?? String.Empty;
        }
        protected override ProposalBreakdownStructure GetPBSCore()
        {
            return this.PBS;
        }


        /// <summary>
        /// Task Ids are compared through null-propagation, so two keys whose records have no task
        /// are equal to each other, and both hash to 0 below.
        /// </summary>
        protected override bool EqualsCore(SummaryDataKey other)
        {
            var target = other as TaskSummaryDataKey;
            if (target != null)
                return this.Task?.Id == target.Task?.Id;
            return false;
        }
        protected override int GetHashCodeCore()
        {
            return this.Task?.Id.GetHashCode() ?? 0;
        }
        protected override string ToStringCore()
        {
            return $"Task: {this.Task?.Name}";
        }
    }

    /// <summary>
    /// Orders keys only by GetName with the injected string comparer, so keys with equal names
    /// compare as 0 regardless of identity. This includes task keys without a task, whose name is
    /// empty.
    /// </summary>
    public class SummaryDataKeyComparer : IComparer<SummaryDataKey>
    {
        private IComparer<String> comparer;

        public SummaryDataKeyComparer(IComparer<String> comparer)
        {
            this.comparer = comparer;
        }


        public int Compare(SummaryDataKey x, SummaryDataKey y)
        {
            var name1 = x.GetName();
            var name2 = y.GetName();

            return this.comparer.Compare(name1, name2);
        }
    }
}
