/*
 * Defines a key for cost actuals that pairs a time frame with a position: -1 marks the direct
 * cost, and 0 up to 0x7FFE mark burdens. The key equates, hashes and sorts by period first, then
 * position. It also defines a task collection that presents the task's explicit and automatic
 * resource group assignments as one sequence without storing items of its own.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Data;
using System.Linq;

namespace VALNOTEC.ProPricer.Model.General
{
    public partial struct CostActualKey : IEquatable<CostActualKey>, IComparable<CostActualKey>
    {
        public const int DirectPosition = -1;

        public readonly TimeFrame Period;
        public readonly int Position;



        public static CostActualKey Direct(TimeFrame period)
        {
            return new CostActualKey(period, DirectPosition);
        }

        /// <summary>
        /// Valid positions are 0 through 32766; for example, 5 is accepted and 0x7FFF or -1 throws.
        /// </summary>
        public static CostActualKey Burden(TimeFrame period, int position)
        {
            if (position < 0 || position >= 0x7FFF)
            {
                throw new ArgumentOutOfRangeException(nameof(position));
            }

            return new CostActualKey(period, position);
        }

        internal CostActualKey(TimeFrame period, int position)
        {
            this.Period = period;
            this.Position = position;
        }



        public bool IsDirect
        {
            get { return this.Position == DirectPosition; }
        }

        public bool IsBurden
        {
            get { return this.Position >= 0; }
        }

        /// <summary>
        /// Equal keys always hash alike because the hash combines the same two fields that Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Period.GetHashCode() ^ this.Position;
        }

        public override bool Equals(object obj)
        {
            return obj is CostActualKey && this.Equals((CostActualKey)obj);
        }

        public bool Equals(CostActualKey other)
        {
            return this.Period == other.Period && this.Position == other.Position;
        }

        /// <summary>
        /// Sorts by period and then by position, so a period's direct key (-1) comes before its
        /// burdens.
        /// </summary>
        public int CompareTo(CostActualKey other)
        {
            var result = this.Period.CompareTo(other.Period);
            if (result == 0)
            {
                result = this.Position.CompareTo(other.Position);
            }
            return result;
        }
    }
}

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Read-only view over the parent task's two assignment collections.
    /// </summary>
    public sealed class TaskResourceGroupAssignmentCollection : CoreCollection<IResourceGroupAssignment>,
        IResourceGroupAssignmentCollection<IResourceGroupAssignment>, IParentProvider<Task>
    {
        internal TaskResourceGroupAssignmentCollection(Task parent)
        {
            this.Parent = parent;
            this.SetStateFlags(StateFlags.Initialized, true);
        }

        public new Task Parent { get; }

        protected sealed override CoreObject GetParentObject()
        {
            return this.Parent;
        }



        private IResourceGroupAssignmentCollection<IResourceGroupAssignment> groups
        {
            get { return this.Parent.resourceGroups; }
        }

        private IResourceGroupAssignmentCollection<IResourceGroupAssignment> autoGroups
        {
            get { return this.Parent.autoGroupAssignments; }
        }

        /// <summary>
        /// Sums both sources; a source that is not an ICountProvider counts as zero.
        /// </summary>
        internal sealed override int CoreCount
        {
            get
            {
                var count = (this.groups as ICountProvider)?.Count ?? 0;
                count += (this.autoGroups as ICountProvider)?.Count ?? 0;
                return count;
            }
        }

        /// <summary>
        /// Explicit groups come first, then automatic ones. A source that yields nothing is treated
        /// as empty, so the result is never null.
        /// </summary>
        public sealed override IEnumerable<IResourceGroupAssignment> Items(bool unrestricted = false, bool includeHidden = false)
        {
            var result = (this.groups as ICoreCollection<IResourceGroupAssignment>)?.Items(unrestricted, includeHidden);
            result = result != null
                ? result.Concat(
                    (this.autoGroups as ICoreCollection<IResourceGroupAssignment>)?.Items(unrestricted, includeHidden) ?? Enumerable.Empty<IResourceGroupAssignment>())
                : (this.autoGroups as ICoreCollection<IResourceGroupAssignment>)?.Items(unrestricted, includeHidden);
            return result ?? Enumerable.Empty<IResourceGroupAssignment>();
        }
    }
}
