/*
 * Declares internal service contracts for reading, creating, updating, deleting and reordering
 * entity data, along with small interfaces for data fields, records and containers. Most services
 * extend IDataService, which is also the constraint on both IDataServiceExecutor forms: one
 * returns nothing and the other returns a TResult. Entity reads take an EntityId or an id set,
 * plus a CoreDataFlags mask.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core {
	internal interface IAccessTagTargetData {
		/// <summary>
		/// Returned by ref, so callers change the implementer's stored AccessTagDataContainer
		/// struct rather than a copy of it.
		/// </summary>
		ref AccessTagDataContainer AccessTags { get; }
	}

	internal interface IAlgorithmChangeModificationService: IDataService {
		void ChangeAlgorithm(AlgorithmChangeInfo info);
	}

	/// <summary>
	/// TEntity appears in no member, so its only effect is to let one class implement this contract
	/// separately for each entity type.
	/// </summary>
	internal interface ICurrentTableModificationService<TEntity>: IDataService {
		void SetCurrentTable(EntityId? tableId);
	}

	internal interface ICurrentTableProvider<TEntity>: IDataService {
		EntityId? GetCurrentTableId();
	}

	public interface IDataContainer<T>: ICountProvider {
		T this[int index] { get; }
	}

	internal interface IDataField {
		bool HasValue { get; }
	}

	/// <summary>
	/// The non-generic base lets callers test HasValue without knowing T.
	/// </summary>
	internal interface IDataField<T>: IDataField {
		T Value { get; }
	}

	internal interface IDataRecord<TData> {
		TData Data { get; }
	}

	internal interface IDataServiceExecutor<TService> where TService: IDataService {
		void Execute(TService service);
	}

	internal interface IDataServiceExecutor<TService, TResult> where TService: IDataService {
		TResult Execute(TService service);
	}

	public interface IDataUnit {
		void WriteContent(DataUnitWriter writer);
		void ReadContent(DataUnitReader reader);
	}

	internal interface IEntityDataProvider<TEntity, TData>: IDataService where TEntity: BusinessEntity where TData: CoreEntityData {
		/// <summary>
		/// flags is a CoreDataFlags mask, e.g. Master | AccessTags = 1 | 16 = 17.
		/// </summary>
		TData GetData(EntityId id, CoreDataFlags flags);
	}

	internal interface IEntityInfoProvider<TEntity, TData>: IDataService where TEntity: BusinessEntity where TData: CoreEntityData {
		DataRecord2<TData> GetInfo(EntityId id, CoreDataFlags flags);
	}

	/// <summary>
	/// Unlike the entity data and info providers, TEntity has no BusinessEntity constraint here.
	/// </summary>
	internal interface IEntityModificationService<TEntity, TData>: IDataService where TData: CoreEntityData {
		void CreateEntities(DataContainer<DataRecord<TData>> dataSet, DataContainer<EntityId> parentIdSet);
		void UpdateEntities(DataContainer<DataRecord<TData>> dataSet);
		void DeleteEntities(DataContainer<EntityId> idSet);
	}

	internal interface IEntityMultiSetDataProvider<TEntity, TData>: IDataService where TEntity: BusinessEntity where TData: CoreEntityData {
		DataRecord2<TData>[] GetMultiDataSet(SetBuffer<EntityId> idSet, CoreDataFlags flags);
	}

	internal interface IEntityOrderUpdateService<TEntity>: IDataService {
		void Execute(DataContainer<EntityId> idSet);
	}

	internal interface IEntityParentInfoProvider<TEntity>: IDataService {
		EntityId GetParentId(EntityId id);
	}
}
