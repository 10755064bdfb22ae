using System;
using System.Collections;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// the MergeResultCollection class definition
    /// </summary>
    public sealed class MergeResultCollection<T> : IReadOnlyCollection<MergeResult<T>> where T : class
    {
        /// <summary>
        /// The results
        /// </summary>
        private IList<MergeResult<T>> results;

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeResultCollection&lt;T&gt;" /> class.
        /// </summary>
        public MergeResultCollection()
        {
            results = new List<MergeResult<T>>();
        }

        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        /// <returns>
        /// The number of elements in the collection. 
        /// </returns>
        public int Count => results.Count;

        /// <summary>
        /// Addeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public void Added(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Each helper stamps its own status, so callers cannot record an item under a
            // mismatched status.
            results.Add(new MergeResult<T>(item, MergeStatus.Added));
        }

        /// <summary>
        /// Removeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public void Removed(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // A removal is stored with the status Deleted.
            results.Add(new MergeResult<T>(item, MergeStatus.Deleted));
        }

        /// <summary>
        /// Conflicteds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public void Conflicted(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            results.Add(new MergeResult<T>(item, MergeStatus.Conflicted));
        }

        /// <summary>
        /// Resolveds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public void Resolved(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            results.Add(new MergeResult<T>(item, MergeStatus.Resolved));
        }

        /// <summary>
        /// Modifieds the specified result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="System.ArgumentNullException">result</exception>
        /// <exception cref="System.InvalidOperationException">Invalid state for modified result item</exception>
        public void Modified(MergeResult<T> result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // Modified results must come in already built as modified, normally as
            // UpdatedMergeResult, which always carries that status together with its Source.
            if (result.Status != MergeStatus.Modified)
            {
                throw new InvalidOperationException("Invalid state for modified result item");
            }

            results.Add(result);
        }

        /// <summary>
        /// Unchangeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public void Unchanged(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // An unchanged item is recorded with the status None; HasNestedChanges relies on None
            // meaning no change.
            results.Add(new MergeResult<T>(item, MergeStatus.None));
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<MergeResult<T>> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        #region Explicit interface

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
