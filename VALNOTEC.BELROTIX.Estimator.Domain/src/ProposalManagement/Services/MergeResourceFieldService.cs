/*
 * Merges two arrays of resource field definitions, keyed by Name, walking the left array in
 * Position order and filling a MergeResultCollection. When a field is found on both sides, its
 * Values are merged by name into an UpdatedNestedMergeResult. That result is recorded as Modified
 * only if DefinitionComparer sees a Name or DataType difference or a nested value changed;
 * otherwise the right field is recorded Unchanged. A left-only field is renumbered to its rank in
 * the sorted walk and then Added. Right fields that were never matched are Removed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// the MergeResourceFieldService class definition
    /// </summary>
    public sealed class MergeResourceFieldService : IMergeResourceFieldService
    {
        #region "Member Variable"
        /// <summary>
        /// The default comparer
        /// </summary>
        private static readonly DefinitionComparer DefaultComparer = new DefinitionComparer();
        #endregion

        #region "Public Method"
        /// <summary>
        /// Merges the specified left.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public MergeResultCollection<ResourceFieldSyncDTO> Merge(ResourceFieldSyncDTO[] left, ResourceFieldSyncDTO[] right)
        {
            if (left == null)
            {
                throw new ArgumentNullException("left");
            }

            if (right == null)
            {
                throw new ArgumentNullException("right");
            }

            MergeResultCollection<ResourceFieldSyncDTO> results = new MergeResultCollection<ResourceFieldSyncDTO>();
            Dictionary<StandardName, ResourceFieldSyncDTO> map = right.ToDictionary(e => e.Name);

            // index counts every left field visited, matched or not, so it always equals the
            // field's rank after sorting by Position.
            int index = 0; // starting at position zero.
            foreach (var field in left.OrderBy(d => d.Position.Value))
            {
                ResourceFieldSyncDTO existingField;

                if (map.TryGetValue(field.Name, out existingField))
                {
                    UpdatedNestedMergeResult<ResourceFieldSyncDTO, ResourceFieldValueSyncDTO> nestedResult = new UpdatedNestedMergeResult<ResourceFieldSyncDTO, ResourceFieldValueSyncDTO>(existingField, field, DefaultComparer);

                    // Keyed by right-side value names, and ToDictionary throws ArgumentException
                    // if a name appears twice.
                    Dictionary<SpecialFieldValueName, ResourceFieldValueSyncDTO> nestedMap = existingField.Values.ToDictionary(v => v.Name);

                    foreach (var item in field.Values)
                    {
                        ResourceFieldValueSyncDTO existingValue;
                        if (nestedMap.TryGetValue(item.Name, out existingValue))
                        {
                            if (EqualValueData(existingValue, item))
                            {
                                nestedResult.Unchanged(existingValue);
                            }
                            else
                            {
                                // Item holds the right-side value and Source holds the left-side
                                // one.
                                nestedResult.Modified(new UpdatedMergeResult<ResourceFieldValueSyncDTO>(existingValue, item));
                            }
                            // Removing matched names leaves only right-only values for the Removed
                            // loop below.
                            nestedMap.Remove(item.Name);
                        }
                        else
                        {
                            nestedResult.Added(item);
                        }
                    }

                    foreach (var item in nestedMap)
                    {
                        nestedResult.Removed(item.Value);
                    }

                    nestedMap.Clear();

                    // A field whose only differences lie outside Name, DataType and the value
                    // names and descriptions, such as its Position, counts as Unchanged, and the
                    // nested result is discarded.
                    if (nestedResult.HasMasterChanges || nestedResult.HasNestedChanges)
                    {
                        results.Modified(nestedResult);
                    }
                    else
                    {
                        results.Unchanged(existingField);
                    }

                    map.Remove(existingField.Name);
                }
                else
                {
                    // Example: the left positions are 3 and 7, the first field is matched and the
                    // second is left-only. The second is visited at index 1, so its Position
                    // becomes 1. This assignment changes the caller's DTO.
                    if (index != (int)field.Position)
                    {
                        // Change the position
                        field.Position = (Position)index;
                    }

                    results.Added(field);
                }

                index++;
            }

            // These leftovers are right-only fields, appended after all the left-driven results.
            foreach (var item in map)
            {
                results.Removed(item.Value);
            }

            map.Clear();
            return results;
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Equalses the value data.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private static bool EqualValueData(ResourceFieldValueSyncDTO x, ResourceFieldValueSyncDTO y)
        {
            // Only Name and Description are compared, so changes to any other value property leave
            // a value Unchanged.
            return
                x.Name == y.Name &&
                x.Description == y.Description;
        }
        #endregion

        #region "Nested Class"
        /// <summary>
        /// the DefinitionComparer comparer class
        /// </summary>
        private sealed class DefinitionComparer : IEqualityComparer<ResourceFieldSyncDTO>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object to compare.</param>
            /// <param name="y">The second object to compare.</param>
            /// <returns>
            /// true if the specified objects are equal; otherwise, false.
            /// </returns>
            public bool Equals(ResourceFieldSyncDTO x, ResourceFieldSyncDTO y)
            {
                // Two nulls are equal and a single null is unequal. Otherwise only Name and
                // DataType decide.
                if (y == null && x == null)
                {
                    return true;
                }

                if (x == null |y == null)
                {
                    return false;
                }

                if (x.Name == y.Name && x.DataType == y.DataType)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns a hash code for the specified object.
            /// </summary>
            /// <param name="definition">The definition for which a hash code is to be returned.</param>
            /// <returns>
            /// A hash code for the specified object.
            /// </returns>
            public int GetHashCode(ResourceFieldSyncDTO definition)
            {
                // XORs the Name and DataType hashes, which matches Equals comparing just those
                // two. A null definition throws when Name is read.
                return (definition.Name.GetHashCode() ^ definition.DataType.GetHashCode()).GetHashCode();
            }
        } 
        #endregion
    }
}
