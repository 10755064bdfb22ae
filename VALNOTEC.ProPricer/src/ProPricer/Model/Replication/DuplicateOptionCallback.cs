/*
 * Returns a DuplicateOption, given the source and target entities and the duplicate business
 * object.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
    public delegate DuplicateOption DuplicateOptionCallback<TEntity>(TEntity source, TEntity target, IBusinessObject duplicate);
}
