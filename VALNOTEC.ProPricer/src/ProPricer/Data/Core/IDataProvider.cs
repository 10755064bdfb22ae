/*
 * Declares one internal facade of lookup, check and storage calls covering proposals, rate tables,
 * materials, travel, workflow logs, custom fields and per-user data. Its generic entity methods
 * have the same shapes as the per-entity services IEntityDataProvider, IEntityInfoProvider,
 * IEntityMultiSetDataProvider, IEntityParentInfoProvider and ICurrentTableProvider, with the
 * entity and data types moved onto each method instead of the implementing type. Calls named Can…
 * return a bool, while many others return a DataContainer of ObjectUsageAreaInfo.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core {
    internal interface IDataProvider {
        /// <summary>
        /// Same shape as ICurrentTableProvider&lt;TEntity&gt;.GetCurrentTableId, but TEntity is
        /// chosen per call rather than per implementation, and the nullable result must be checked.
        /// </summary>
        EntityId? GetCurrentTableId<TEntity>();

        bool CanChangeWorkScheduleTableAlgorithm(EntityId workScheduleTableId);
        /// <summary>
        /// rateModifier is an Int16 and proposalId is nullable, unlike the two required schedule
        /// ids.
        /// </summary>
        DataContainer<ObjectUsageAreaInfo> RateModifier_UsageInfo(EntityId workScheduleId, EntityId workScheduleTableId, Int16 rateModifier, EntityId? proposalId);
        ProposalRateCardContent GetProposalRateCardContent(EntityId proposalId);
        DataContainer<DataRecord2<WorkflowLogData>> GetWorkflowLogDataSet(EntityId proposalId);
        bool AnyWorkflowLogEntries(EntityId proposalId);
        bool AnyWorkflowLogEntriesForRole(EntityId rolelId);

        DataContainer<ObjectUsageAreaInfo> TravelRateTable_OnTimephased(EntityId id);

        bool HasTimescaledTravelRateOverrides(EntityId tableId);
        bool HasTimescaledTravelExpenseRateOverrides(EntityId tableId, EntityId expenseId, TravelRateType rateType);

        DataContainer<ObjectUsageAreaInfo> TravelRateTableElement_CanSetCurrencyUsageInfo(EntityId id, EntityId? expenseId, EntityId? newCurrencyId);

        /// <summary>
        /// The id, category and baseUnitCost filters are nullable value types; the three string
        /// filters are plain references.
        /// </summary>
        DataContainer<FindMaterialData> FindMaterial(string name, EntityId? materialId, MaterialCostSourceType? category, string costSourceName, string costSourceRev, double? baseUnitCost);

        /// <summary>
        /// The four custom-data calls share a nullable userId. Get and set address a single entry
        /// by id, while list and delete take a prefix instead.
        /// </summary>
        IEnumerable<string> GetCustomDataList(EntityId? userId, string prefix);
        byte[] GetCustomData(EntityId? userId, string id);
        void SetCustomData(EntityId? userId, string id, byte[] data);
        void DeleteCustomData(EntityId? userId, string prefix);

        DataContainer<DataRecord<ChangeLogEntryData>> GetChangeLog(ChangeLogEntryFilterData filter);

        ProposalMaterialContent GetProposalMaterialContent(EntityId proposalId);

        /// <summary>
        /// Settings travel as one string keyed by report id and user id; SaveReportSettings writes
        /// the same string form back.
        /// </summary>
        string GetReportSettings(EntityId reportId, EntityId userId);

        void SaveReportSettings(EntityId reportId, EntityId userId, string data);

        /// <summary>
        /// parentId is wrapped in Optional&lt;EntityId&gt;, whereas GetEntityRootDataSet takes a
        /// plain rootId and returns DataRecord3 rather than DataRecord records.
        /// </summary>
        DataContainer<DataRecord<TData>> GetEntityDataSet<TEntity, TData>(Optional<EntityId> parentId, CoreDataFlags flags) where TEntity: BusinessEntity where TData: CoreEntityData;
        DataContainer<DataRecord3<TData>> GetEntityRootDataSet<TEntity, TData>(EntityId rootId, CoreDataFlags flags) where TEntity: BusinessEntity where TData: CoreEntityData;
        /// <summary>
        /// Takes a SetBuffer of ids and returns a plain array, matching
        /// IEntityMultiSetDataProvider.GetMultiDataSet.
        /// </summary>
        DataRecord2<TData>[] GetEntityMultiDataSet<TEntity, TData>(SetBuffer<EntityId> idSet, CoreDataFlags flags) where TEntity: BusinessEntity where TData: CoreEntityData;
		TData GetEntityData<TEntity, TData>(EntityId id, CoreDataFlags flags) where TEntity: BusinessEntity where TData: CoreEntityData;
        DataRecord2<TData> GetEntityInfo<TEntity, TData>(EntityId id, CoreDataFlags flags) where TEntity: BusinessEntity where TData: CoreEntityData;
        EntityId GetEntityParentId<TEntity>(EntityId id);

		/// <summary>
		/// correspondence is passed as a plain int array next to the algorithm id.
		/// </summary>
		bool CanChangeAlgorithmRateModifiers(EntityId algorithmId, int[] correspondence);
		DataContainer<ObjectUsageAreaInfo> BandRateTableElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId, EntityId currencyId);
		DataContainer<ObjectUsageAreaInfo> BandRateTableElement_CanSetCostTypeUsageInfo(EntityId id);
		DataContainer<ObjectUsageAreaInfo> BandRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id);
		/// <summary>
		/// operation arrives as a raw Byte rather than an enum, and currencyId is optional.
		/// </summary>
		bool RateBand_IsValidInOverrideTable(Byte operation, EntityId bandRateTableId, EntityId rateBandId, RateType rateType, EntityId? currencyId);
		bool CanChangeBurdenRateTableAlgorithm(EntityId burdenRateTableId);
		bool HasProposalBurdenRates(EntityId directRateTableId);
		bool CanChangeBTLPosition(EntityId resourceRateTableId, EntityId resourceId, int position);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTableElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId, EntityId currencyId);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTableElement_CanSetCostTypeUsageInfo(EntityId id);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTableElement_CanSwitchRateBandUsageInfo(EntityId id, EntityId? newRateBandId);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTable_ProposalWithWSTableUsageInfo(EntityId id);
		DataContainer<ObjectUsageAreaInfo> ResourceRateTable_ProposalAlgoUsageInfo(EntityId id);
		bool CanChangeDirectRateTableBandRateTable(EntityId directRateTableId, EntityId? bandRateTableId);
		bool HasTimescaledExchangeRateOverrides(EntityId exchangeRateTableId);
		DataContainer<ObjectUsageAreaInfo> FactorRateTableElement_CanSetTimescaleUsageInfo(EntityId elementId);
		bool IsUsingEscalationRates(EntityId materialLibraryId);
		bool HasCostSources(EntityId materialId);
		bool IsMaterialNameDuplicate(EntityId parentId, EntityId id, string name);
		DataContainer<DataRecord<MaterialData>> FindLibraryMaterials(EntityId parentId, string name, MaterialType type);

		/// <summary>
		/// The result is a nullable int, so callers must handle null.
		/// </summary>
		int? GetCustomFieldMinLengthOrPrecision(CustomFieldType type, EntityId id);

		bool CanDisableMaterialMultiCurrency(EntityId libraryId);
		DataContainer<ObjectUsageAreaInfo> Library_CurrencyUsageInfo(EntityId id, EntityId currencyId);
		ProposalContent GetProposalEntities(EntityId proposalId);

		DataContainer<ObjectUsageAreaInfo> Resource_CanSetNonLaborTypeUsageInfo(EntityId id);

		bool ProposalResourceFieldExists(string name);
		bool ResourceField_HasRegExUsage(EntityId id);

		/// <summary>
		/// The proposed base year and year count are passed as plain ints.
		/// </summary>
		bool CanChangeSystemPeriod(int baseYear, int totalYears);
	}
}
