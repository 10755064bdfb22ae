/*
 * Defines the payload classes written for proposal breakdown structure (PBS) collaboration events.
 * Every class derives from the abstract ProposalBreakdownStructureData, which supplies the PBS and
 * PBSName strings and sets IsInternal to false. Each concrete class overrides Type so that it maps
 * to exactly one EventType value. The comment and reply payloads switch IsInternal back to true.
 * Seven classes declare a static CurrentVersion of 2 and return it from GetCurrentVersion; the
 * rest keep whatever EventData returns. The three workflow step outcomes share one abstract base.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    /// <summary>
    /// Shared root for PBS payloads. Subclasses add only the fields their event needs, and they
    /// override IsInternal only where it must differ from false.
    /// </summary>
    public abstract class ProposalBreakdownStructureData : EventData
    {
        public string PBSName { get; set; }
        public string PBS { get; set; }
        public override bool IsInternal => false;
    }

    public class ProposalBreakdownStructureCreatedData : ProposalBreakdownStructureData
    {
        /// <summary>
        /// The version is static so it can be read without an instance, and GetCurrentVersion
        /// returns the same value. Raising it means the stored-payload upgrade path must know how
        /// to reach the new number.
        /// </summary>
        public static readonly int CurrentVersion = 2;
        public override EventType Type => EventType.ProposalBreakdownStructureCreated;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public class ProposalBreakdownStructureDeletedData : ProposalBreakdownStructureData
    {
        public static readonly int CurrentVersion = 2;
        public override EventType Type => EventType.ProposalBreakdownStructureDeleted;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    /// <summary>
    /// Does not override GetCurrentVersion, so its version is whatever EventData provides, unlike
    /// the Created and Deleted payloads.
    /// </summary>
    public class ProposalBreakdownStructureImportedData : ProposalBreakdownStructureData
    {
        public override EventType Type => EventType.ProposalBreakdownStructureImported;
    }

    public class ProposalBreakdownStructureCopiedData : ProposalBreakdownStructureData
    {       
        /// <summary>
        /// Identifies the PBS the copy was taken from. The inherited PBS field describes the result
        /// of the copy.
        /// </summary>
        public string FromPBS { get; set; }
        public override EventType Type => EventType.ProposalBreakdownStructureCopied;
    }

    public sealed class ProposalBreakdownStructureRenamedData : ProposalBreakdownStructureData
    {
        public static readonly int CurrentVersion = 2;
        /// <summary>
        /// Holds the value from before the rename, so consumers can show both old and new.
        /// </summary>
        public string Previous { get; set; }

        public override EventType Type => EventType.ProposalBreakdownStructureRenamed;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public sealed class ProposalBreakdownStructureMovedData : ProposalBreakdownStructureData
    {       
        public static readonly int CurrentVersion = 2;
        
        /// <summary>
        /// The PBS the item was moved under. The as-root variant below has no such field because
        /// there is no parent.
        /// </summary>
        public string Parent { get; set; }

        public override EventType Type => EventType.ProposalBreakdownStructureMoved;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public sealed class ProposalBreakdownStructureMovedAsRootData : ProposalBreakdownStructureData
    {
        public static readonly int CurrentVersion = 2;
        public override EventType Type => EventType.ProposalBreakdownStructureMovedAsRoot;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public class ProposalBreakdownStructureCommentCreatedData : ProposalBreakdownStructureData
    {
        public static readonly int CurrentVersion = 2;
        public Guid Comment;
        public override EventType Type => EventType.ProposalBreakdownStructureCommentCreated;
        /// <summary>
        /// Comment and reply payloads are the only ones in this file that report IsInternal as
        /// true.
        /// </summary>
        public override bool IsInternal => true;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public sealed class ProposalBreakdownStructureCommentDeletedData : ProposalBreakdownStructureData
    {
        public Guid Comment { get; set; }
        public override EventType Type => EventType.ProposalBreakdownStructureCommentDeleted;
        public override bool IsInternal => true;
    }

    public class ProposalBreakdownStructureReplyAddedData : ProposalBreakdownStructureData
    {
        public static readonly int CurrentVersion = 2;
        /// <summary>
        /// Both ids are carried so the reply can be placed in its comment thread without another
        /// lookup.
        /// </summary>
        public Guid Comment { get; set; }
        public Guid Reply { get; set; }
        public override EventType Type => EventType.ProposalBreakdownStructureReplyAdded;
        public override bool IsInternal => true;
        public override int GetCurrentVersion() => CurrentVersion;
    }

    public sealed class ProposalBreakdownStructureReplyRemovedData : ProposalBreakdownStructureData
    {
        public Guid Comment { get; set; }
        public Guid Reply { get; set; }
        public override EventType Type => EventType.ProposalBreakdownStructureReplyRemoved;
        public override bool IsInternal => true;
    }

    /// <summary>
    /// Holds the step transition and its comment for the advanced, rejected and overridden
    /// outcomes. Those subclasses differ only in the EventType they report.
    /// </summary>
    public abstract class PBSWorkflowStepAssignmentUpdatedData : ProposalBreakdownStructureData
    {
        public string PreviousStep { get; set; }
        public string CurrentStep { get; set; }
        public string Comment { get; set; }
    }


    public sealed class PBSWorkflowStepAssignmentAdvancedData : PBSWorkflowStepAssignmentUpdatedData
    {
        public override EventType Type => EventType.PBSWorkflowStepAssignmentAdvanced;
    }

    public sealed class PBSWorkflowStepAssignmentRejectedData : PBSWorkflowStepAssignmentUpdatedData
    {
        public override EventType Type => EventType.PBSWorkflowStepAssignmentRejected;
    }

    public sealed class PBSWorkflowStepAssignmentOverridenData : PBSWorkflowStepAssignmentUpdatedData
    {
        public override EventType Type => EventType.PBSWorkflowStepAssignmentOverriden;
    }

    /// <summary>
    /// Lock and unlock payloads add no fields beyond the inherited PBS and PBSName.
    /// </summary>
    public sealed class ProposalBreakdownStructureLockedData : ProposalBreakdownStructureData
    {
        public override EventType Type => EventType.ProposalBreakdownStructureLocked;
    }

    public sealed class ProposalBreakdownStructureUnlockedData : ProposalBreakdownStructureData
    {
        public override EventType Type => EventType.ProposalBreakdownStructureUnlocked;
    }

    public sealed class PBSWorkflowStepAssignmentCreatedData : ProposalBreakdownStructureData
    {
        /// <summary>
        /// Unlike the step update payloads, creation carries only the step being entered and no
        /// previous step.
        /// </summary>
        public string CurrentStep { get; set; }
        public override EventType Type => EventType.PBSWorkflowStepAssignmentCreated;
    }

    public class ProposalBreakdownStructureFollowerAddedData : ProposalBreakdownStructureData
    {
        /// <summary>
        /// Follower id plus a display name. The added and removed payloads have the same shape and
        /// differ only in Type.
        /// </summary>
        public Guid Follower { get; set; }

        public string Name { get; set; }

        public override EventType Type => EventType.ProposalBreakdownStructureFollowerAdded;
    }

    public sealed class ProposalBreakdownStructureFollowerRemovedData : ProposalBreakdownStructureData
    {
        public Guid Follower { get; set; }

        public string Name { get; set; }

        public override EventType Type => EventType.ProposalBreakdownStructureFollowerRemoved;
    }

}
