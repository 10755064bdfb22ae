using System;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides selection behavior.
    /// </summary>
    public interface ISelection : IBusinessObject, IStandardObject
    {
        /// <summary>
        /// Gets the collection that owns this object.
        /// </summary>
        ISelectionCollection<ISelection> ParentCollection { get; }

        /// <summary>
        /// Gets the criteria that defines this computation.
        /// </summary>
        SelectionCriteria Criteria { get; }

        /// <summary>
        /// Test to see if this instance can be applied to the specified known BusinessObject.
        /// </summary>
        /// <param name="componentType">The type to be used to check selection applicability.</param>
        /// <returns>True if the selection is applicable to the specified component, false otherwise.</returns>
        bool IsApplicableFor(Type componentType);

        /// <summary>
        /// Gets the filter appropriate to this computation.
        /// </summary>
        /// <returns>The filter delegate.</returns>
        Func<object, bool> GetFilter();

        /// <summary>
        /// Gets the filter appropriate to this computation.
        /// </summary>
        /// <typeparam name="TSource">The type of source to be evaluated.</typeparam>
        /// <returns>The filter delegate.</returns>
        Func<TSource, bool> GetFilter<TSource>() where TSource : class;
    }
}
