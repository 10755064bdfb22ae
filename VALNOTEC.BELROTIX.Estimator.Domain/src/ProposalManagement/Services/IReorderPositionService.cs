using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Keeps item positions consistent within a collection. TEntity must expose its position
    /// through IPositionProvider.
    /// </summary>
    public interface IReorderPositionService<TEntity> 
        where TEntity : class, IPositionProvider
    {

        /// <summary>
        /// Reordena las posiciones al modificar la posición de un item en una colección de items
        /// </summary>
        /// <param name="items">Colección de items</param>
        /// <param name="item">Item modificado</param>
        /// <param name="previousPosition">Posición anterior del item modificado</param>
        /// <returns><see cref="IEnumerable{TEntity}"/> con las modificaciones realizadas</returns>
        IEnumerable<TEntity> ReorderPositionsOnChanged(IEnumerable<TEntity> items, TEntity item, int previousPosition);


        /// <summary>
        /// Reordena las posiciones al borrar un item en una colección de items
        /// </summary>
        /// <param name="items">Colección de items</param>
        /// <param name="item">Item eliminado</param>
        /// <returns><see cref="IEnumerable{TEntity}"/> con las modificaciones realizadas</returns>
        IEnumerable<TEntity> ReorderPositionsOnDeleted(IEnumerable<TEntity> items, TEntity item);


        /// <summary>
        /// Recomputes positions after several items have been deleted at once. It takes no single
        /// deleted item, so the remaining collection is what gets reordered. The result holds the
        /// items that were modified.
        /// </summary>
        IEnumerable<TEntity> ReorderPositionsOnMultipleDeleted(IEnumerable<TEntity> items);

    }
}
