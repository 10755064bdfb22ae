/*
 * Contract for data-side changes: it writes workflow and change-log entries, runs a service
 * executor in a component category, and creates a proposal library or updates a proposal's
 * references and locked state.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IModificationManager
    {
        void CreateWorkflowEntries(DataContainer<DataRecord2<WorkflowLogData>> dataSet);
        void CreateChangeLogEntry(DataRecord<ChangeLogEntryData> entry);
        /// <summary>
        /// TService must be an IDataService, so only data services can be run through this method.
        /// </summary>
        void Execute<TService>(IDataServiceExecutor<TService> executor, ComponentCategory context) where TService : IDataService;
        void CreateProposalLibrary(EntityId id, DateTime creationDate, LibraryData data);
        void UpdateProposalReferences(EntityId id, DequeBuffer<ReloTable> relocationTables);
        void UpdateProposalLockedState(EntityId id, bool locked);
    }
}
