/*
 * Byte-backed kinds of workflow item, numbered 0 to 15 by declaration order, covering PBS and task
 * items with their BOE and SOW content and attachments, aliases, estimates, travel, locks and step
 * overrides.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Workflow
{
    public enum WorkflowAggregateType : byte
    {
        PBS,
        PBSBOE,
        PBSSOW,
        PBSBOEAttachment,
        PBSSOWAttachment,
        Task,
        TaskBOE,
        TaskSOW,
        TaskBOEAttachment,
        TaskSOWAttachment,
        Alias,
        Estimate,
        Trip,
        TravelEstimate,
        LockEntity,
        WorkflowStepOverride
    }
}
