/*
 * Represents a taggable breakdown-structure node. It is tied to the proposal-level taggable
 * component through ProposalComponentId and nested in a tree through Container and Contained. It
 * also holds its own tag links and the task taggables whose container it is.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PBSTaggableComponentData
    {
        public Guid Id { get; set; }
        public Guid SourceId { get; set; }
        /// <summary>
        /// ContainerId is nullable, so a component with no container is a root of the
        /// Container/Contained tree.
        /// </summary>
        public Guid? ContainerId { get; set; }
        public Guid ProposalComponentId { get; set; }
        public PBSTaggableComponentData Container { get; set; }
        public ProposalTaggableComponentData ProposalComponent { get; set; }
        public ProposalBreakdownStructureData PBS { get; set; }
        public ICollection<PBSTagInfoData> Tags { get; set; }
        public ICollection<PBSTaggableComponentData> Contained { get; set; }
        public ICollection<TaskTaggableComponentData> TaskTaggables { get; set; }
    }
}
