/*
 * Compares two arrays of direct rate elements, keyed by Resource, and sorts each entry into a
 * MergeResultCollection. The right array is indexed in a dictionary. Each left entry is looked up
 * there and is reported Unchanged or Modified when found, or Added when not. Each hit is removed
 * from the dictionary, so the entries left over at the end are reported Removed. EqualData chooses
 * between Unchanged and Modified by comparing the scalar fields and then the ResourceFields lists
 * through AreEquals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// The MergeDirectRateElementService class definition.
    /// </summary>
    public sealed class MergeDirectRateElementService : IMergeDirectRateElementService
    {
        /// <summary>
        /// Merges the specified left.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public MergeResultCollection<DirectRateElementSyncDTO> Merge(DirectRateElementSyncDTO[] left, DirectRateElementSyncDTO[] right)
        {
            if (left == null)
            {
                throw new ArgumentNullException("left");
            }

            if (right == null)
            {
                throw new ArgumentNullException("right");
            }

            MergeResultCollection<DirectRateElementSyncDTO> results = new MergeResultCollection<DirectRateElementSyncDTO>();
            // ToDictionary throws ArgumentException if two right entries share a Resource, so each
            // Resource must appear only once on the right side.
            Dictionary<StandardName, DirectRateElementSyncDTO> map = right.ToDictionary(e => e.Resource);

            foreach (var resourceDefinition in left)
            {
                DirectRateElementSyncDTO existingOne;

                if (map.TryGetValue(resourceDefinition.Resource, out existingOne))
                {
                    if (EqualData(existingOne, resourceDefinition))
                    {
                        results.Unchanged(existingOne);
                    }
                    else
                    {
                        // Item holds the right-side entry and Source holds the left-side one.
                        results.Modified(new UpdatedMergeResult<DirectRateElementSyncDTO>(existingOne, resourceDefinition));
                    }

                    // Removing the hit keeps it out of the Removed pass. A second left entry with
                    // the same Resource then finds no match and is reported Added.
                    map.Remove(existingOne.Resource);
                }
                else
                {
                    results.Added(resourceDefinition);
                }
            }

            // Entries still in the map had no left counterpart. They follow the left-ordered
            // results, in the dictionary's enumeration order.
            foreach (var item in map)
            {
                results.Removed(item.Value);
            }

            map.Clear();
            return results;
        }


        /// <summary>
        /// Equalses the data.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private static bool EqualData(DirectRateElementSyncDTO x, DirectRateElementSyncDTO y)
        {
            // ResourceFields.ToList() throws on a null sequence, so both DTOs need non-null
            // ResourceFields to reach the list comparison.
            return
                x.Resource == y.Resource &&
                x.Description == y.Description &&
                x.ResourceType == y.ResourceType &&
                x.ResourceClass == y.ResourceClass &&
                x.RateType == y.RateType &&
                x.IndirectPool == y.IndirectPool &&
                x.RateBand == y.RateBand &&

                x.BTLPosition == y.BTLPosition &&

                AreEquals(x.ResourceFields.ToList(), y.ResourceFields.ToList());
        }
        private static bool AreEquals<T>(IList<T> x, IList<T> y, IEqualityComparer<T> valueComparer = null)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.Count != y.Count)
            {
                return false;
            }

            valueComparer = valueComparer ?? EqualityComparer<T>.Default;

            // The count check and the two-way Except compare the lists as sets, ignoring order and
            // repeats. For example, [a, a, b] and [a, b, b] both have 3 items, and neither Except
            // leaves anything, so they count as equal. Elements are matched through
            // EqualityComparer<T>.Default, meaning the element type's own Equals.
            return !x.Except(y, valueComparer).Any() && !y.Except(x, valueComparer).Any();
        }
    }
}
