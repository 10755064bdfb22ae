/*
 * Holds the resource set assignments of a task, either at the task's root or nested under another
 * assignment, depending on whether the parent object is itself an assignment. Each collection
 * builds exactly one key index, chosen when item storage is initialized: assignment names,
 * compared case-insensitively, at the root, or resource set identity when nested. The two index
 * controllers supply keys, hashes and equality, and keep each item's index handle on the item
 * itself. Both Find methods check that their index is active, refresh pending index changes while
 * editing, and return the first match or null.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ResourceSetAssignmentCollection : Core.EntityModels.BusinessEntity<Task, ResourceSetAssignmentCollection, ResourceSetAssignment,
        ResourceSetAssignmentData, ResourceSetAssignmentDataBuffer, ResourceSetAssignmentEditContext>.BMCollection
    {
        /// <summary>
        /// Only one of these indexes exists per collection: the name index at the root, the
        /// resource set index under a nested assignment.
        /// </summary>
        internal BOKeyIndex<string, ResourceSetAssignment> nameIndex;
        internal BOKeyIndex<ResourceSet, ResourceSetAssignment> resourceSetIndex;

        #region Root ExtensibilityPoints

        /// <summary>
        /// Stateless singleton that keys the root index by assignment name and stores the index
        /// handle in the item's own name handle field.
        /// </summary>
        private sealed class NameIndexController : IBOKeyIndexController<string, ResourceSetAssignment>
        {
            public static readonly NameIndexController Instance = new NameIndexController();

            private NameIndexController()
            {
            }

            private static IEqualityComparer<string> KeyComparer
            {
                // Names are matched ordinally and without regard to case, so "Labor" and "LABOR"
                // collide.
                get { return StringComparer.OrdinalIgnoreCase; }
            }

            public BOKeyIndex<string, ResourceSetAssignment>.Handle GetHandle(ResourceSetAssignment item)
            {
                return item.nameIndexHandle;
            }

            public void SetHandle(ResourceSetAssignment item, BOKeyIndex<string, ResourceSetAssignment>.Handle value)
            {
                item.nameIndexHandle = value;
            }

            public string GetKey(ResourceSetAssignment item)
            {
                // An item with no data buffer yields a null key, which hashes to zero.
                return item.DataBuffer?.Name;
            }

            /// <summary>
            /// A null key hashes to zero; any other name is hashed by the case-insensitive
            /// comparer, so names that differ only in case land in the same bucket, matching
            /// Equals.
            /// </summary>
            public int GetHashCode(string key)
            {
                if (key == null)
                    return 0;

                return KeyComparer.GetHashCode(key);
            }

            public bool Equals(string x, string y)
            {
                return KeyComparer.Equals(x, y);
            }
        }

        #endregion

        #region Nested Item ExtensibilityPoints

        private sealed class ResourceSetIndexController : IBOKeyIndexController<ResourceSet, ResourceSetAssignment>
        {
            public static readonly ResourceSetIndexController Instance = new ResourceSetIndexController();

            private ResourceSetIndexController()
            {
            }

            public BOKeyIndex<ResourceSet, ResourceSetAssignment>.Handle GetHandle(ResourceSetAssignment item)
            {
                return item.resourceSetIndexHandle;
            }

            public void SetHandle(ResourceSetAssignment item, BOKeyIndex<ResourceSet, ResourceSetAssignment>.Handle value)
            {
                item.resourceSetIndexHandle = value;
            }

            /// <summary>
            /// An item with no data buffer yields a null key, the same way the name controller
            /// treats such items.
            /// </summary>
            public ResourceSet GetKey(ResourceSetAssignment item)
            {
                if (item.DataBuffer == null)
                    return null;

                return item.DataBuffer.ResourceSet;
            }

            /// <summary>
            /// A null resource set hashes to zero, so keyless items share one bucket.
            /// </summary>
            public int GetHashCode(ResourceSet key)
            {
                if (key == null)
                    return 0;

                return key.GetHashCode();
            }

            public bool Equals(ResourceSet x, ResourceSet y)
            {
                // Resource sets are matched by identity, not by value.
                return ReferenceEquals(x, y);
            }
        }

        #endregion

        private ResourceSetAssignmentCollection()
        {
        }

        /// <summary>
        /// The raw parent object, which is either the task itself or the assignment this collection
        /// is nested under.
        /// </summary>
        public CoreObject Parent
        {
            get { return ParentObject; }
        }

        public Task ParentTask
        {
            get { return ParentEntity; }
        }

        /// <summary>
        /// Null at the root, because there the parent object is not an assignment; IsRoot is
        /// derived from this.
        /// </summary>
        public ResourceSetAssignment ParentResourceSet
        {
            get { return ParentObject as ResourceSetAssignment; }
        }

        public bool IsRoot
        {
            get { return ParentResourceSet == null; }
        }

        protected override bool IsReadOnlyCore()
        {
            // Assignments cannot be edited without both rate tables on the proposal, or under a
            // summary task.
            return ParentProposal.DirectRateTable == null || ParentProposal.ResourceSetTable == null || ParentTask.Type == TaskType.Summary;
        }

        #region Indexing

        /// <summary>
        /// The index type is chosen once, here, from IsRoot, so the parent has to be in place
        /// before item storage is initialized; a root collection gets only the name index and a
        /// nested one only the resource set index.
        /// </summary>
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);

            if (IsRoot)
                nameIndex = new BOKeyIndex<string, ResourceSetAssignment>(NameIndexController.Instance);
            else
                resourceSetIndex = new BOKeyIndex<ResourceSet, ResourceSetAssignment>(ResourceSetIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();

            // Only one index is created per collection, so the other field here is null.
            nameIndex.Clear();
            resourceSetIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();

            nameIndex.TrimToZero();
            resourceSetIndex.TrimToZero();
        }

        protected override void CoreAddItem(ResourceSetAssignment item)
        {
            base.CoreAddItem(item);

            nameIndex.Add(item);
            resourceSetIndex.Add(item);
        }

        protected override void CoreRemoveItem(ResourceSetAssignment item)
        {
            base.CoreRemoveItem(item);

            nameIndex.Remove(item);
            resourceSetIndex.Remove(item);
        }

        #endregion

        /// <summary>
        /// Name lookup only works on a collection whose name index is active, which means a root
        /// collection.
        /// </summary>
        public ResourceSetAssignment Find(string name)
        {
            using (OpenAccessibleScope())
            {
                EnsureStateCondition(nameIndex.IsActive);

                // While editing, indexes are refreshed first so lookups see pending renames and
                // reassignments.
                if (IsEditing())
                    EditManager.UpdateIndexes(this);

                // The enumerator is disposed by the using block even though the loop returns on
                // its first iteration.
                using (var i = nameIndex.FindAll(name).GetEnumerator())
                {
                    // Returns the first match only; with several items under the same key, which
                    // one comes back depends on the index order.
                    while (i.MoveNext())
                        return i.Current;
                }

                // No assignment carries that name, ignoring case.
                return null;
            }
        }

        /// <summary>
        /// Resource set lookup matches by reference and is meant for nested collections, where the
        /// resource set index is the one that exists.
        /// </summary>
        public ResourceSetAssignment Find(ResourceSet resourceSet)
        {
            using (OpenAccessibleScope())
            {
                EnsureStateCondition(resourceSetIndex.IsActive);

                // The index is refreshed the same way as for name lookups, so a resource set
                // reassigned during the current edit is found under its new key.
                if (IsEditing())
                    EditManager.UpdateIndexes(this);

                using (var i = resourceSetIndex.FindAll(resourceSet).GetEnumerator())
                {
                    while (i.MoveNext())
                        return i.Current;
                }

                // No assignment in this collection refers to that exact resource set instance.
                return null;
            }
        }
    }
}
