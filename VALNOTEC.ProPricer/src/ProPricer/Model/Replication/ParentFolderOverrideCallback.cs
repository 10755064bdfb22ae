/*
 * Returns an optional Folder override for an item, given its source item.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    public delegate Optional<Folder> ParentFolderOverrideCallback<TEntity>(TEntity item, TEntity sourceItem);
}
