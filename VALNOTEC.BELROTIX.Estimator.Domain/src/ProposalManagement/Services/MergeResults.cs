using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// the MergeResult class definition.
    /// </summary>
    public class MergeResult<T> where T : class
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeResult&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="status">The status.</param>
        /// <exception cref="System.ArgumentNullException">item</exception>
        public MergeResult(T item, MergeStatus status)
        {
            // Item is never null once constructed, so consumers need not check it.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            this.Item = item;
            this.Status = status;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the item.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public MergeStatus Status { get; private set; }
        #endregion
    }

    /// <summary>
    /// the UpdatedMergeResult class definition
    /// </summary>
    public class UpdatedMergeResult<T> : MergeResult<T> where T : class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatedMergeResult&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="source">The source.</param>
        /// <exception cref="System.ArgumentNullException">source</exception>
        public UpdatedMergeResult(T item, T source) : base (item, MergeStatus.Modified)
        {
            // The base constructor runs first, so a null item is rejected before source is
            // checked.
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.Source = source;
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public T Source { get; private set; }
    }

    /// <summary>
    /// the UpdatedNestedMergeResult class definition.
    /// </summary>
    public class UpdatedNestedMergeResult<T, TNested> : UpdatedMergeResult<T> where T : class where TNested : class
    {
        #region Private Fields

        /// <summary>
        /// The nested result collection
        /// </summary>
        private MergeResultCollection<TNested> nestedCollection;

        /// <summary>
        /// The compare
        /// </summary>
        private IEqualityComparer<T> comparer;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatedNestedMergeResult&lt;T, TNested&gt;" /> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="source">The source.</param>
        /// <param name="comparer">The comparer.</param>
        /// <exception cref="System.ArgumentNullException">comparer</exception>
        public UpdatedNestedMergeResult(T item, T source, IEqualityComparer<T> comparer) : base (item, source)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            this.nestedCollection = new MergeResultCollection<TNested>();
            this.comparer = comparer;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <returns></returns>
        public bool HasMasterChanges
        {
            get
            {
                // This compares the master objects only with the supplied comparer, ignoring the
                // nested collection.
                return !comparer.Equals(Item, Source);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="UpdatedNestedMergeResult&lt;T, TNested&gt;" /> has nested changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has nested changes; otherwise, <c>false</c>.
        /// </value>
        public bool HasNestedChanges
        {
            get
            {
                // Any nested entry whose status is not None counts, so added, removed, modified,
                // conflicted and resolved values all mark a change.
                return this.nestedCollection.Any(n => n.Status != MergeStatus.None);
            }
        }
        #endregion

        #region "Public Method"
        /// <summary>
        /// Addeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Added(TNested item)
        {
            this.nestedCollection.Added(item);
        }

        /// <summary>
        /// Removeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Removed(TNested item)
        {
            this.nestedCollection.Removed(item);
        }

        /// <summary>
        /// Modifieds the specified result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void Modified(MergeResult<TNested> result)
        {
            this.nestedCollection.Modified(result);
        }

        /// <summary>
        /// Unchangeds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Unchanged(TNested item)
        {
            this.nestedCollection.Unchanged(item);
        }

        /// <summary>
        /// Conflicteds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Conflicted(TNested item)
        {
            this.nestedCollection.Conflicted(item);
        }

        /// <summary>
        /// Resolveds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Resolved(TNested item)
        {
            this.nestedCollection.Resolved(item);
        }

        /// <summary>
        /// The nested collection itself is returned, cast only to IEnumerable, rather than a copy.
        /// </summary>
        public IEnumerable<MergeResult<TNested>> GetNestedResults()
        {
            return this.nestedCollection;
        }
        #endregion
    }

    /// <summary>
    /// the MergeExtensionHelpers class definition
    /// </summary>
    public static class MergeExtensionHelpers
    {
        #region Extension Method
        /// <summary>
        /// Converts to updatedmerge.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static UpdatedMergeResult<T> ConvertToUpdatedMerge<T>(this MergeResult<T> source) where T : class
        {
            // Null or non-modified results give null instead of throwing, so callers must check
            // the returned value.
            if (source == null || source.Status != MergeStatus.Modified)
            {
                return null;
            }

            // A modified result that is not an UpdatedMergeResult also gives null through the as
            // cast.
            return source as UpdatedMergeResult<T>;
        }

        /// <summary>
        /// Converts to updatednestedmerge.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TNested"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static UpdatedNestedMergeResult<T, TNested> ConvertToUpdatedNestedMerge<T, TNested>(this MergeResult<T> source) where T : class where TNested: class
        {
            if (source == null || source.Status != MergeStatus.Modified)
            {
                return null;
            }

            // Returns null when the nested type argument does not match the one used when the
            // result was created.
            return source as UpdatedNestedMergeResult<T, TNested>;
        }
        #endregion
    }
}
