/*
 * Int-backed event codes with explicit values 1 to 70, each naming a change recorded on an
 * activity feed. Codes 1 to 43 run in groups by feed kind: system 1 to 6, proposal 7 to 20,
 * breakdown structure 21 to 31 and task 32 to 43. Later codes are appended by number regardless of
 * group. Explicit numbers keep every value fixed when members are reordered.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public enum EventType
    {
        /// <summary>
        /// Starting at 1 leaves 0, the default of an unset EventType field, matching no member.
        /// </summary>
        SystemCommentCreated = 1,

        SystemCommentDeleted = 2,

        SystemReplyAdded = 3,

        SystemReplyRemoved = 4,

        SystemFollowerAdded = 5,

        SystemFollowerRemoved = 6,

        ProposalCreated = 7,

        ProposalDeleted = 8,

        ProposalRenamed = 9,

        ProposalPeriodChanged = 10,

        ProposalDurationChanged = 11,

        ProposalSubmitted = 12,

        ProposalUpdated = 13,

        ProposalStatusChanged = 14,

        /// <summary>
        /// Comment, reply and follower events repeat per feed kind: system 1 to 6, proposal 15 to
        /// 20, breakdown structure 26 to 31, task 37 to 42.
        /// </summary>
        ProposalCommentCreated = 15,

        ProposalCommentDeleted = 16,

        ProposalReplyAdded = 17,

        ProposalReplyRemoved = 18,

        ProposalFollowerAdded = 19,

        ProposalFollowerRemoved = 20,

        ProposalBreakdownStructureCreated = 21,

        ProposalBreakdownStructureDeleted = 22,

        ProposalBreakdownStructureRenamed = 23,

        ProposalBreakdownStructureMoved = 24,

        ProposalBreakdownStructureMovedAsRoot = 25,

        ProposalBreakdownStructureCommentCreated = 26,

        ProposalBreakdownStructureCommentDeleted = 27,

        ProposalBreakdownStructureReplyAdded = 28,

        ProposalBreakdownStructureReplyRemoved = 29,

        ProposalBreakdownStructureFollowerAdded = 30,

        ProposalBreakdownStructureFollowerRemoved = 31,

        TaskCreated = 32,

        TaskDeleted = 33,

        TaskRenamed = 34,

        TaskPeriodChanged = 35,

        TaskDurationChanged = 36,

        TaskCommentCreated = 37,

        TaskCommentDeleted = 38,

        TaskReplyAdded = 39,

        TaskReplyRemoved = 40,

        TaskFollowerAdded = 41,

        TaskFollowerRemoved = 42,

        TaskTravelUpdated = 43,

        /// <summary>
        /// Import events 44 to 46 and 53 to 54 sit outside their prefix groups, so a check like
        /// "all task events" cannot rely on one number range.
        /// </summary>
        ProposalBreakdownStructureImported = 44,

        TaskImported = 45,

        ProposalImportCompleted = 46,

        ProposalBreakdownStructureCopied = 47,
        
        TaskCopied = 48,
        
        ProposalCopied = 49,
        
        ProposalFlexShiftCompleted = 50,
        
        ProposalResourceChangesCompleted = 51,

        ProposalRestored = 52,

        FullProposalImportCompleted = 53,

        ProposalImported = 54,

        ProposalLockStatusUpdated = 55,

        ProposalTimescaleChanged = 56,

        PBSWorkflowStepAssignmentAdvanced = 57,

        PBSWorkflowStepAssignmentRejected = 58,

        PBSWorkflowStepAssignmentOverriden = 59,

        TaskWorkflowStepAssignmentAdvanced = 60,

        TaskWorkflowStepAssignmentRejected = 61,

        TaskWorkflowStepAssignmentOverriden = 62,

        ProposalBreakdownStructureLocked = 63,

        ProposalBreakdownStructureUnlocked = 64,

        TaskLocked = 65,

        TaskUnlocked = 66,

        WorkflowDisabled = 67,

        WorkflowStepRenamed = 68,

        PBSWorkflowStepAssignmentCreated = 69,

        /// <summary>
        /// Highest value; a new member takes 71 or above so existing values stay unchanged.
        /// </summary>
        TaskWorkflowStepAssignmentCreated = 70
    }
}
