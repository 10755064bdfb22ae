/*
 * Contract for a data service that returns a container of entity data records for a root entity
 * id, selected by data flags.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IEntityRootSetDataProvider<TEntity, TData> : IDataService where TEntity : BusinessEntity where TData : CoreEntityData
    {
        DataContainer<DataRecord3<TData>> GetRootDataSet(EntityId rootId, CoreDataFlags flags);
    }
}
