using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    /// <summary>
    /// A data server session kept in memory: the model's commands go through their wire form and run in-process
    /// against the entities the test adds, so a workspace can be opened without a data server.
    /// </summary>
    internal sealed class InMemoryDataServer : IDataServerClientSession, IServerContext, IServerLockManager, IDataProviderServices
    {
        private readonly List<Entry> entries = new List<Entry>();

        public EntityId Add<TEntity>(EntityId parentId, CoreEntityData data) where TEntity : BusinessEntity
        {
            return Add<TEntity>(EntityId.NewId(), parentId, data);
        }

        public EntityId Add<TEntity>(EntityId id, EntityId parentId, CoreEntityData data) where TEntity : BusinessEntity
        {
            entries.Add(new Entry { Entity = typeof(TEntity), Id = id, ParentId = parentId, Data = data });
            return id;
        }

        public Workspace OpenWorkspace(EntityId userId)
        {
            var workspace = new DataManager(this).OpenWorkspace();
            workspace.SetCurrentUser(userId);
            return workspace;
        }

        private IEnumerable<Entry> Find<TEntity>()
        {
            return entries.Where(entry => entry.Entity == typeof(TEntity));
        }

        private Entry Get<TEntity>(EntityId id)
        {
            return Find<TEntity>().Single(entry => entry.Id == id);
        }

        /// <summary>
        /// The entity's data as the server sends it: with the data flags of the request.
        /// </summary>
        private static TData Data<TData>(Entry entry, CoreDataFlags flags)
        {
            var data = (CoreEntityData)entry.Data;
            data.DataFlags = flags;
            return (TData)(object)data;
        }

        private static NotSupportedException Unsupported([CallerMemberName] string name = null)
        {
            return new NotSupportedException(name);
        }

        private sealed class Entry
        {
            public Type Entity;
            public EntityId Id;
            public EntityId ParentId;
            public object Data;
        }

        #region IDataServerClientSession

        void IDataServerClientSession.Execute(ServerCommand command)
        {
            var request = new MemoryStream();
            command.WriteRequest(request);
            var served = ServerCommand.ReadRequest(new MemoryStream(request.ToArray()));
            served.Execute(this);
            if (command.HasResponse)
            {
                var response = new MemoryStream();
                served.WriteResponse(response);
                command.ReadResponse(new MemoryStream(response.ToArray()));
            }
        }
        Stream IDataServerClientSession.GetStream(LobCategory category, EntityId id) { throw Unsupported(); }
        DequeBuffer<EntityId> IDataServerClientSession.OpenChatSession() { throw Unsupported(); }
        void IDataServerClientSession.SendChatMessage(ChatMessageData data) { throw Unsupported(); }

        #endregion

        #region IServerContext

        IServerLockManager IServerContext.LockManager { get { return this; } }
        /// <summary>
        /// Saved changes are accepted and not kept: the entities stay as the test added them.
        /// </summary>
        void IServerContext.ApplyModifications(ModificationList modifications) { }
        IDataProvider IServerContext.DataProvider { get { return this; } }
        IObjectUsageInfoProvider IServerContext.UsageInfoProvider { get { throw Unsupported(); } }
        ProposalContent IServerContext.OpenProposal(EntityId id) { throw Unsupported(); }
        void IServerContext.CloseProposal(EntityId id) { throw Unsupported(); }
        void IServerContext.CopyProposal(DataRecord<ProposalData> info, bool includeProcessLog, bool resetWfData, DataRecord<ChangeLogEntryData> logEntry) { throw Unsupported(); }
        void IServerContext.OpenProposalLibrary(EntityId id) { throw Unsupported(); }
        void IServerContext.CloseProposalLibrary(EntityId id) { throw Unsupported(); }
        void IServerContext.AcquireProposalExclusiveAccess(EntityId id) { throw Unsupported(); }
        void IServerContext.ReleaseProposalExclusiveAccess(EntityId id) { throw Unsupported(); }
        bool IServerContext.ValidateWinUser(string userName, string password) { throw Unsupported(); }

        #endregion

        #region IServerLockManager

        /// <summary>
        /// Every lock is granted.
        /// </summary>
        LockConflictInfo IServerLockManager.PutLocks(IEnumerable<Lock> items) { return null; }
        void IServerLockManager.UpdateLocks(IEnumerable<LockKey> downgradeKeys, IEnumerable<LockKey> releaseKeys) { }
        void IServerLockManager.ReleaseAllLocks() { }

        #endregion

        #region IDataProvider

        DataContainer<DataRecord<TData>> IDataProvider.GetEntityDataSet<TEntity, TData>(Optional<EntityId> parentId, CoreDataFlags flags)
        {
            return new DataContainer<DataRecord<TData>>(Find<TEntity>()
                .Where(entry => !parentId.HasValue || entry.ParentId == parentId.Value)
                .Select(entry => new DataRecord<TData>(entry.Id, Data<TData>(entry, flags))));
        }

        DataContainer<DataRecord3<TData>> IDataProvider.GetEntityRootDataSet<TEntity, TData>(EntityId rootId, CoreDataFlags flags) { throw Unsupported(); }
        DataRecord2<TData>[] IDataProvider.GetEntityMultiDataSet<TEntity, TData>(SetBuffer<EntityId> idSet, CoreDataFlags flags) { throw Unsupported(); }

        TData IDataProvider.GetEntityData<TEntity, TData>(EntityId id, CoreDataFlags flags)
        {
            return Data<TData>(Get<TEntity>(id), flags);
        }

        DataRecord2<TData> IDataProvider.GetEntityInfo<TEntity, TData>(EntityId id, CoreDataFlags flags) { throw Unsupported(); }
        EntityId IDataProvider.GetEntityParentId<TEntity>(EntityId id) { throw Unsupported(); }

        /// <summary>
        /// No table is marked current.
        /// </summary>
        EntityId? IDataProvider.GetCurrentTableId<TEntity>() { return null; }

        bool IDataProvider.CanChangeWorkScheduleTableAlgorithm(EntityId workScheduleTableId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.RateModifier_UsageInfo(EntityId workScheduleId, EntityId workScheduleTableId, Int16 rateModifier, EntityId? proposalId) { throw Unsupported(); }
        ProposalRateCardContent IDataProvider.GetProposalRateCardContent(EntityId proposalId) { throw Unsupported(); }
        DataContainer<DataRecord2<WorkflowLogData>> IDataProvider.GetWorkflowLogDataSet(EntityId proposalId) { throw Unsupported(); }
        bool IDataProvider.AnyWorkflowLogEntries(EntityId proposalId) { throw Unsupported(); }
        bool IDataProvider.AnyWorkflowLogEntriesForRole(EntityId rolelId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.TravelRateTable_OnTimephased(EntityId id) { throw Unsupported(); }
        bool IDataProvider.HasTimescaledTravelRateOverrides(EntityId tableId) { throw Unsupported(); }
        bool IDataProvider.HasTimescaledTravelExpenseRateOverrides(EntityId tableId, EntityId expenseId, TravelRateType rateType) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.TravelRateTableElement_CanSetCurrencyUsageInfo(EntityId id, EntityId? expenseId, EntityId? newCurrencyId) { throw Unsupported(); }
        DataContainer<FindMaterialData> IDataProvider.FindMaterial(string name, EntityId? materialId, MaterialCostSourceType? category, string costSourceName, string costSourceRev, double? baseUnitCost) { throw Unsupported(); }
        IEnumerable<string> IDataProvider.GetCustomDataList(EntityId? userId, string prefix) { throw Unsupported(); }
        byte[] IDataProvider.GetCustomData(EntityId? userId, string id) { throw Unsupported(); }
        void IDataProvider.SetCustomData(EntityId? userId, string id, byte[] data) { throw Unsupported(); }
        void IDataProvider.DeleteCustomData(EntityId? userId, string prefix) { throw Unsupported(); }
        DataContainer<DataRecord<ChangeLogEntryData>> IDataProvider.GetChangeLog(ChangeLogEntryFilterData filter) { throw Unsupported(); }
        ProposalMaterialContent IDataProvider.GetProposalMaterialContent(EntityId proposalId) { throw Unsupported(); }
        string IDataProvider.GetReportSettings(EntityId reportId, EntityId userId) { throw Unsupported(); }
        void IDataProvider.SaveReportSettings(EntityId reportId, EntityId userId, string data) { throw Unsupported(); }
        bool IDataProvider.CanChangeAlgorithmRateModifiers(EntityId algorithmId, int[] correspondence) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.BandRateTableElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId, EntityId currencyId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.BandRateTableElement_CanSetCostTypeUsageInfo(EntityId id) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.BandRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id) { throw Unsupported(); }
        bool IDataProvider.RateBand_IsValidInOverrideTable(Byte operation, EntityId bandRateTableId, EntityId rateBandId, RateType rateType, EntityId? currencyId) { throw Unsupported(); }
        bool IDataProvider.CanChangeBurdenRateTableAlgorithm(EntityId burdenRateTableId) { throw Unsupported(); }
        bool IDataProvider.HasProposalBurdenRates(EntityId directRateTableId) { throw Unsupported(); }
        bool IDataProvider.CanChangeBTLPosition(EntityId resourceRateTableId, EntityId resourceId, int position) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTableElement_CurrencyUsageInfo(EntityId id, EntityId? proposalId, EntityId currencyId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTableElement_CanSetCostTypeUsageInfo(EntityId id) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTableElement_CanSwitchFromHoursUsageInfo(EntityId id) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTableElement_CanSwitchRateBandUsageInfo(EntityId id, EntityId? newRateBandId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTable_ProposalWithWSTableUsageInfo(EntityId id) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.ResourceRateTable_ProposalAlgoUsageInfo(EntityId id) { throw Unsupported(); }
        bool IDataProvider.CanChangeDirectRateTableBandRateTable(EntityId directRateTableId, EntityId? bandRateTableId) { throw Unsupported(); }
        bool IDataProvider.HasTimescaledExchangeRateOverrides(EntityId exchangeRateTableId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.FactorRateTableElement_CanSetTimescaleUsageInfo(EntityId elementId) { throw Unsupported(); }
        bool IDataProvider.IsUsingEscalationRates(EntityId materialLibraryId) { throw Unsupported(); }
        bool IDataProvider.HasCostSources(EntityId materialId) { throw Unsupported(); }
        bool IDataProvider.IsMaterialNameDuplicate(EntityId parentId, EntityId id, string name) { throw Unsupported(); }
        DataContainer<DataRecord<MaterialData>> IDataProvider.FindLibraryMaterials(EntityId parentId, string name, MaterialType type) { throw Unsupported(); }
        int? IDataProvider.GetCustomFieldMinLengthOrPrecision(CustomFieldType type, EntityId id) { throw Unsupported(); }
        bool IDataProvider.CanDisableMaterialMultiCurrency(EntityId libraryId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.Library_CurrencyUsageInfo(EntityId id, EntityId currencyId) { throw Unsupported(); }
        ProposalContent IDataProvider.GetProposalEntities(EntityId proposalId) { throw Unsupported(); }
        DataContainer<ObjectUsageAreaInfo> IDataProvider.Resource_CanSetNonLaborTypeUsageInfo(EntityId id) { throw Unsupported(); }
        bool IDataProvider.ProposalResourceFieldExists(string name) { throw Unsupported(); }
        bool IDataProvider.ResourceField_HasRegExUsage(EntityId id) { throw Unsupported(); }
        bool IDataProvider.CanChangeSystemPeriod(int baseYear, int totalYears) { throw Unsupported(); }

        #endregion
    }
}
