/*
 * Compares two arrays of travel rate destinations matched by TravelName and sorts each into a
 * MergeResultCollection. The right array is put in a dictionary. Each left entry is looked up
 * there and recorded as unchanged, as modified (pairing the right-hand target with the left-hand
 * source) or as added. A matched key is then removed, so whatever is still in the dictionary at
 * the end is reported as removed. EqualData decides between unchanged and modified, using
 * AreEquals for the field and expense lists and ExpenseComparer for single expenses.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System.Collections;

    public sealed class MergeTravelRateDestinationService : IMergeTravelRateDestinationService
    {
        public MergeResultCollection<TravelRateElementSyncDTO> Merge(
        TravelRateElementSyncDTO[] left,
        TravelRateElementSyncDTO[] right)
        {
            if (left == null) throw new ArgumentNullException(nameof(left));
            if (right == null) throw new ArgumentNullException(nameof(right));

            var result = new MergeResultCollection<TravelRateElementSyncDTO>();
            // ToDictionary throws if two right-hand entries share a TravelName, so names in the
            // right array must be unique.
            var targetDic = right.ToDictionary(e => e.TravelName);

            foreach (var source in left)
            {
                if (targetDic.TryGetValue(source.TravelName, out var target))
                {
                    if (EqualData(target, source))
                        result.Unchanged(target);
                    else
                        result.Modified(new UpdatedMergeResult<TravelRateElementSyncDTO>(target, source));

                    // Removing the matched key keeps it out of the removed pass. A later left
                    // entry with the same name then misses the lookup and is reported as added.
                    targetDic.Remove(target.TravelName);
                }
                else
                {
                    result.Added(source);
                }
            }

            foreach (var remained in targetDic)
                result.Removed(remained.Value);

            targetDic.Clear();
            return result;
        }

        private static bool EqualData(TravelRateElementSyncDTO x, TravelRateElementSyncDTO y)
        {

            // Scalar fields are compared with ==, while resource fields and expenses go through
            // AreEquals, which ignores order. Sorting the expenses by Position therefore does not
            // change the outcome.
            return x.Comments == y.Comments &&
                x.ResourceName == y.ResourceName &&
                x.TravelDescription == y.TravelDescription &&
                x.TravelName == y.TravelName &&
                AreEquals(x.ResourceFields.ToList(), y.ResourceFields.ToList()) &&
                AreEquals(x.Expenses.OrderBy(e => e.Position).ToList(), y.Expenses.OrderBy(e => e.Position).ToList(), new ExpenseComparer());
        }

        private class ExpenseComparer : IEqualityComparer<TravelRateElementExpenseSyncDTO>
        {
            public bool Equals(TravelRateElementExpenseSyncDTO x, TravelRateElementExpenseSyncDTO y)
            {
                if (x.Position == y.Position &&
                    x.ExpenseName.Value == y.ExpenseName.Value &&
                    x.ResourceName?.Value == y.ResourceName?.Value &&
                    x.RateInfo?.DefaultRate == y.RateInfo?.DefaultRate &&
                    x.RateInfo2?.DefaultRate == y.RateInfo2?.DefaultRate &&
                    x.RateInfo3?.DefaultRate == y.RateInfo3?.DefaultRate &&
                    AreEquals(x.ResourceFields.ToList(), y.ResourceFields.ToList()))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Except hashes with this, so only Position and ExpenseName choose the bucket, and
            /// Equals then checks the remaining fields.
            /// </summary>
            public int GetHashCode(TravelRateElementExpenseSyncDTO expense)
                => (expense.Position.GetHashCode() ^ expense.ExpenseName.GetHashCode()).GetHashCode();
        }

        private static bool AreEquals<T>(IList<T> x, IList<T> y, IEqualityComparer<T> valueComparer = null)
        {
            if (x == y) return true;
            if (x == null || y == null) return false;
            // Once the counts match, the two Except checks compare distinct values only, so [a, a,
            // b] and [a, b, b] are judged equal.
            if (x.Count != y.Count) return false;

            valueComparer = valueComparer ?? EqualityComparer<T>.Default;

            return
                    !x.Except(y, valueComparer).Any() &&
                    !y.Except(x, valueComparer).Any();
        }
    }
}
