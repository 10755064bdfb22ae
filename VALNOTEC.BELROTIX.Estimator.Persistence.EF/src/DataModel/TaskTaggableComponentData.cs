/*
 * Represents a taggable task, tied to its task, to a containing PBS taggable component and to the
 * proposal-level taggable component, and holding its own tag links.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskTaggableComponentData
    {
        public Guid Id { get; set; }
        public Guid SourceId { get; set; }
        /// <summary>
        /// Unlike the PBS component's ContainerId, this one is not nullable, so every task
        /// component row carries a container id.
        /// </summary>
        public Guid ContainerId { get; set; }
        public Guid ProposalComponentId { get; set; }
        public PBSTaggableComponentData Container { get; set; }
        public ProposalTaggableComponentData ProposalComponent { get; set; }
        public TaskData Task { get; set; }
        public ICollection<TaskTagInfoData> Tags { get; set; }
    }
}
