/*
 * Contract for a server-side context. It exposes a lock manager, a data provider and a usage-info
 * provider, and applies modification lists. It also opens, closes and copies proposals, opens and
 * closes proposal libraries, takes and releases exclusive access to a proposal, and checks a user
 * name and password through ValidateWinUser.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IServerContext
    {
        IServerLockManager LockManager { get; }
        void ApplyModifications(ModificationList modifications);
        IDataProvider DataProvider { get; }
        IObjectUsageInfoProvider UsageInfoProvider { get; }
        ProposalContent OpenProposal(EntityId id);
        void CloseProposal(EntityId id);
        void CopyProposal(DataRecord<ProposalData> info, bool includeProcessLog, bool resetWfData, DataRecord<ChangeLogEntryData> logEntry);
        void OpenProposalLibrary(EntityId id);
        void CloseProposalLibrary(EntityId id);
        void AcquireProposalExclusiveAccess(EntityId id);
        void ReleaseProposalExclusiveAccess(EntityId id);
        bool ValidateWinUser(string userName, string password);
    }
}
