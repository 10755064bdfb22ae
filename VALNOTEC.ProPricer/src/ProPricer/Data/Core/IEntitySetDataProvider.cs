/*
 * Contract for a data service that returns a set of entity data records, optionally limited to a
 * parent entity id and selected by data flags.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IEntitySetDataProvider<TEntity, TData> : IDataService where TEntity : BusinessEntity where TData : CoreEntityData
    {
        DataContainer<DataRecord<TData>> GetDataSet(Optional<EntityId> parentId, CoreDataFlags flags);
    }
}
