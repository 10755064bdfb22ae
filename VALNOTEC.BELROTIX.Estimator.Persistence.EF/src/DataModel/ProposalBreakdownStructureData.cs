/*
 * Models a tree of breakdown nodes inside a proposal. Each node names its proposal through
 * ProposalDataId and its parent through a nullable ParentId, with Children as the inverse
 * collection. Tasks, aliases, travel, activities, content, attachments and locks hang off each
 * node.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureData
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Null means the node has no parent, that is, it sits at the top of its proposal's tree.
        /// </summary>
        public Guid? ParentId { get; set; }
        public Guid ProposalDataId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool SupportEstimates { get; set; }

        public ProposalBreakdownStructureData Parent { get; set; }
        public ProposalData ProposalData { get; set; }
        public PBSTaggableComponentData PBSTaggableComponent { get; set; }
        /// <summary>
        /// One workflow assignment per node through this reference, while workflow overrides form a
        /// collection.
        /// </summary>
        public WorkflowStepPBSAssignmentData WorkflowPBSAssignment { get; set; }
        public ICollection<WorkflowStepPBSOverrideData> WorkflowPBSOverrides { get; set; }
        public ICollection<ProposalBreakdownStructureData> Children { get; set; }
        public ICollection<TaskData> Tasks { get; set; }
        public ICollection<ResourceAliasData> ResourceAlias { get; set; }
        public ICollection<TravelData> Travel { get; set; }
        public ICollection<ProposalBreakdownStructureActivityFeedData> Activities { get; set; }
        public ICollection<PBSContentData> ContentData { get; set; }
        public ICollection<PBSAttachmentContentData> Attachments { get; set; }
        public ICollection<PBSLockObjectData> Locks { get; set; }
    }
}
