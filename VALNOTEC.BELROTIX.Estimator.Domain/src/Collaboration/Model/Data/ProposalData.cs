/*
 * Defines the payload classes for proposal-level collaboration events. All of them derive from the
 * abstract ProposalData in this file, which adds the proposal's name data and sets IsInternal to
 * false. The comment and reply payloads override IsInternal to true. Change events carry both the
 * new and the previous value. Completion events for imports, flex shifts and resource changes
 * carry a report Guid, and the last two also carry a WhatIfStatus. None of these classes overrides
 * GetCurrentVersion, so their versions come from EventData.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    /// <summary>
    /// Carries both the source proposal and the report id. The plain import-completed payload
    /// further down has only the report.
    /// </summary>
    public class FullProposalImportCompletedData : ProposalData
    {
        public ProposalNameData FromProposal { get; set; }
        public Guid Report { get; set; }
        public override EventType Type => EventType.FullProposalImportCompleted;
    }

    public sealed class ProposalCommentCreatedData : ProposalData
    {
        public Guid Comment { get; set; }
        
        public override EventType Type => EventType.ProposalCommentCreated;

        /// <summary>
        /// Comment and reply payloads are flagged internal, unlike the remaining proposal payloads.
        /// </summary>
        public override bool IsInternal => true;
    }

    public sealed class ProposalCommentDeletedData : ProposalData
    {
        public Guid Comment { get; set; }

        public override EventType Type => EventType.ProposalCommentDeleted;

        public override bool IsInternal => true;
    }

    public abstract class ProposalData : EventData
    {
        /// <summary>
        /// Name data for the proposal the event concerns. Copy and import payloads also carry
        /// FromProposal for the source.
        /// </summary>
        public ProposalNameData Proposal { get; set; }

        public override bool IsInternal => false;
    }

    public class ProposalCreatedData : ProposalData
    {
        public override EventType Type => EventType.ProposalCreated;
    }

    public class ProposalImportedData : ProposalData
    {
        public ProposalNameData FromProposal { get; set; }

        public override EventType Type => EventType.ProposalImported;
    }

    public class ProposalRestoredData : ProposalData
    {
        public override EventType Type => EventType.ProposalRestored;
        /// <summary>
        /// Records the lock state from before the restore, and ChangedLockStatus records whether
        /// the restore altered it.
        /// </summary>
        public bool PreviousLockStatus { get; set; }

        public bool ChangedLockStatus { get; set; }

    }

    public class ProposalCopiedData : ProposalData
    {
        public ProposalNameData FromProposal { get; set; }

        public override EventType Type => EventType.ProposalCopied;
    }

    public class ProposalDeletedData : ProposalData
    {
        public override EventType Type => EventType.ProposalDeleted;
    }

    public sealed class ProposalDurationChangedData : ProposalData
    {
        /// <summary>
        /// New and previous duration as plain integers, with no unit stated here.
        /// </summary>
        public int Duration { get; set; }
        public int Previous { get; set; }

        public override EventType Type => EventType.ProposalDurationChanged;
    }

    public sealed class ProposalPeriodChangedData : ProposalData
    {
        public PeriodData Period { get; set; }
        /// <summary>
        /// Only the previous period is declared nullable, so readers must handle a missing prior
        /// value. PreviousDuration is stored alongside the previous period.
        /// </summary>
        public PeriodData? Previous { get; set; }
        public int PreviousDuration { get; set; }

        public override EventType Type => EventType.ProposalPeriodChanged;
    }

    public sealed class ProposalRenamedData : ProposalData
    {
        public ProposalNameData Previous { get; set; }

        public override EventType Type => EventType.ProposalRenamed;
    }

    public sealed class ProposalStatusChangedData : ProposalData
    {
        /// <summary>
        /// Both the new status and the one it replaced are kept for display and history.
        /// </summary>
        public ProposalStatus Status { get; set; }
        public ProposalStatus Previous { get; set; }

        public override EventType Type => EventType.ProposalStatusChanged;
    }

    public class ProposalSubmittedData : ProposalData
    {
        public override EventType Type => EventType.ProposalSubmitted;
    }

    public class ProposalUpdatedData : ProposalData
    {
        public override EventType Type => EventType.ProposalUpdated;
    }

    public class ProposalLockStatusUpdatedData : ProposalData
    {
        public bool IsLocked { get; set; }

        public override EventType Type => EventType.ProposalLockStatusUpdated;
    }

    public class ProposalTimescaleUpdatedData : ProposalData
    {
        public string Timescale { get; set; }

        /// <summary>
        /// The class name says Updated but it reports ProposalTimescaleChanged, so search by that
        /// enum value when tracing it.
        /// </summary>
        public override EventType Type => EventType.ProposalTimescaleChanged;
    }

    public class WorkflowDisabledData : ProposalData
    {
        public override EventType Type => EventType.WorkflowDisabled;
    }

    public class WorkflowStepRenamedData : ProposalData
    {
        /// <summary>
        /// A workflow step rename recorded at proposal level, with the old name and the new name as
        /// strings.
        /// </summary>
        public string PreviousName { get; set; }
        public string Name { get; set; }

        public override EventType Type => EventType.WorkflowStepRenamed;
    }

    public class ProposalFlexShiftCompletedData : ProposalData
    {
        /// <summary>
        /// Same shape as the resource changes payload at the end of this file: a report id plus the
        /// what-if outcome status.
        /// </summary>
        public Guid Report { get; set; }
        public WhatIfStatus Status { get; set; }
        public override EventType Type => EventType.ProposalFlexShiftCompleted;
    }

    public sealed class ProposalFollowerAddedData : ProposalData
    {
        /// <summary>
        /// Follower id plus a display name. The removed payload mirrors this shape.
        /// </summary>
        public Guid Follower { get; set; }

        public string Name { get; set; }

        public override EventType Type => EventType.ProposalFollowerAdded;
    }

    public sealed class ProposalFollowerRemovedData : ProposalData
    {
        public Guid Follower { get; set; }

        public string Name { get; set; }

        public override EventType Type => EventType.ProposalFollowerRemoved;
    }

    public class ProposalImportCompletedData : ProposalData
    {
        /// <summary>
        /// Only the report id is carried. The full import variant additionally names the source
        /// proposal.
        /// </summary>
        public Guid Report { get; set; }
        public override EventType Type => EventType.ProposalImportCompleted;
    }

    public sealed class ProposalReplyAddedData : ProposalData
    {
        public Guid Comment { get; set; }
        public Guid Reply { get; set; }
        public override EventType Type => EventType.ProposalReplyAdded;

        public override bool IsInternal => true;
    }

    public sealed class ProposalReplyRemovedData : ProposalData
    {
        public Guid Comment { get; set; }
        public Guid Reply { get; set; }

        public override EventType Type => EventType.ProposalReplyRemoved;

        public override bool IsInternal => true;
    }

    public class ProposalResourceChangesCompletedData : ProposalData
    {
        public Guid Report { get; set; }
        public WhatIfStatus Status { get; set; }
        public override EventType Type => EventType.ProposalResourceChangesCompleted;
    }
}
