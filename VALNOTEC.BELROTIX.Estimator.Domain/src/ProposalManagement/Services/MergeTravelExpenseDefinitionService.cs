/*
 * Merges two arrays of travel expense definitions, keyed by Name, into a MergeResultCollection.
 * Left entries that match in the right-side dictionary become Unchanged or Modified, and unmatched
 * ones become Added. Right entries still in the dictionary afterwards become Removed. EqualData
 * compares Name, DefaultQuantityFormula, Index, the Position value and Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// the <see cref="MergeTravelExpenseDefinitionService"/> class definition
    /// </summary>
    public sealed class MergeTravelExpenseDefinitionService : IMergeTravelExpenseDefinitionService
    {
        /// <summary>
        /// Merges the specified left.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public MergeResultCollection<TravelExpenseDefinitionSyncDTO> Merge(TravelExpenseDefinitionSyncDTO[] left, TravelExpenseDefinitionSyncDTO[] right)
        {
            if (left == null)
            {
                throw new ArgumentNullException("left");
            }

            if (right == null)
            {
                throw new ArgumentNullException("right");
            }

            MergeResultCollection<TravelExpenseDefinitionSyncDTO> results = new MergeResultCollection<TravelExpenseDefinitionSyncDTO>();
            // ToDictionary throws ArgumentException when two right entries share a Name.
            Dictionary<StandardName, TravelExpenseDefinitionSyncDTO> map = right.ToDictionary(e => e.Name);

            foreach (var travelExpenseDefinition in left)
            {
                TravelExpenseDefinitionSyncDTO existingOne;

                if (map.TryGetValue(travelExpenseDefinition.Name, out existingOne))
                {
                    if (EqualData(existingOne, travelExpenseDefinition))
                    {
                        results.Unchanged(existingOne);
                    }
                    else
                    {
                        // Item holds the right-side definition and Source holds the left-side one.
                        results.Modified(new UpdatedMergeResult<TravelExpenseDefinitionSyncDTO>(existingOne, travelExpenseDefinition));
                    }

                    // Dropping the hit keeps it from being reported Removed. A repeated Name in
                    // left then falls through to Added.
                    map.Remove(existingOne.Name);
                }
                else
                {
                    results.Added(travelExpenseDefinition);
                }
            }

            // These leftovers are right-only definitions, appended after all the left-driven
            // results.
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
        private static bool EqualData(TravelExpenseDefinitionSyncDTO x, TravelExpenseDefinitionSyncDTO y)
        {
            // Position is compared through its Value rather than as a Position object.
            return
                x.Name == y.Name &&
                x.DefaultQuantityFormula == y.DefaultQuantityFormula &&
                x.Index == y.Index &&
                x.Position.Value == y.Position.Value &&
                x.Type == y.Type;
        }
    }
}
