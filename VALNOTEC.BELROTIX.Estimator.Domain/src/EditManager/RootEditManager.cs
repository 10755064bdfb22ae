using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// Outermost layer of a repository chain, the one callers receive: it hands every call to the
    /// layer below and, after a write, raises together the edits that any layer refused.
    /// </summary>
    public abstract class RootEditManager<TRepository> where TRepository : class
    {
        protected readonly IServiceProvider provider;

        protected readonly TRepository repository;

        protected RootEditManager(IServiceProvider provider, IEditManager editManager)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

            if (editManager == null)
            {
                throw new ArgumentNullException(nameof(editManager));
            }

            // The layer below implements the repository contract itself.
            this.repository = editManager as TRepository ??
                throw new ArgumentException(editManager.GetType().Name + " is not a " + typeof(TRepository).Name, nameof(editManager));
        }

        /// <summary>
        /// Raises an EditCollectionException when a layer refused an edit of the last write.
        /// </summary>
        protected void ThrowIfAny() => EditExceptionHandler.For(provider).ThrowIfAny();
    }
}
