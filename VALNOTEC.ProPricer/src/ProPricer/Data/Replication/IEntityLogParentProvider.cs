/*
 * Contract that maps a business entity to the object used as its log parent.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Replication
{
    internal interface IEntityLogParentProvider
    {
        object GetParent(BusinessEntity item);
    }
}
