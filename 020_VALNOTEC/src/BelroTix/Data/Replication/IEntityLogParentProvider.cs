using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Data.Replication
{
    /// <summary>
    /// Resolves the object under which a business entity's log entry is written.
    /// </summary>
    internal interface IEntityLogParentProvider
    {
        object GetParent(BusinessEntity item);
    }
}
