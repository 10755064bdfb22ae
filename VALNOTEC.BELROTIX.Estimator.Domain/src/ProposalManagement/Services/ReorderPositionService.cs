using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Keeps positions 1-based and without gaps: the items between an item's old and new place
    /// move one step, and items after a deleted one close the gap. An item is matched by its id,
    /// so the collection may hold other instances of it.
    /// </summary>
    public sealed class ReorderPositionService<TEntity> : IReorderPositionService<TEntity>
        where TEntity : class, IPositionProvider
    {
        public IEnumerable<TEntity> ReorderPositionsOnChanged(IEnumerable<TEntity> items, TEntity item, int previousPosition)
        {
            var changed = new List<TEntity>();
            int position = item.Position;

            foreach (var other in items.Where(i => !IsSame(i, item)))
            {
                // Moved up: the items from the new place to the old one go down a step; moved
                // down: the items after the old place up to the new one go up a step.
                if (position < previousPosition && other.Position >= position && other.Position < previousPosition)
                {
                    other.Increase();
                    changed.Add(other);
                }
                else if (position > previousPosition && other.Position > previousPosition && other.Position <= position)
                {
                    other.Decrease();
                    changed.Add(other);
                }
            }

            return changed;
        }

        public IEnumerable<TEntity> ReorderPositionsOnDeleted(IEnumerable<TEntity> items, TEntity item)
        {
            var changed = new List<TEntity>();

            foreach (var other in items.Where(i => !IsSame(i, item) && i.Position > item.Position))
            {
                other.Decrease();
                changed.Add(other);
            }

            return changed;
        }

        public IEnumerable<TEntity> ReorderPositionsOnMultipleDeleted(IEnumerable<TEntity> items)
        {
            var changed = new List<TEntity>();
            int expected = 1;

            foreach (var item in items.OrderBy(i => i.Position).ToArray())
            {
                if (item.Position > expected)
                {
                    while (item.Position > expected)
                    {
                        item.Decrease();
                    }

                    changed.Add(item);
                }

                expected++;
            }

            return changed;
        }

        private static bool IsSame(TEntity x, TEntity y)
        {
            return ReferenceEquals(x, y) ||
                (x is Entity<EntityId> a && y is Entity<EntityId> b && a.Id == b.Id);
        }
    }
}
