/*
 * Top level of the taggable-component tree: it ties a proposal, by SourceId, to its own tag links
 * and to the PBS and task taggable components that refer back to it.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalTaggableComponentData
    {
        public Guid Id { get; set; }
        public Guid SourceId { get; set; }
        public ProposalData Proposal { get; set; }
        public ICollection<ProposalTagInfoData> Tags { get; set; }
        public ICollection<PBSTaggableComponentData> PBSTaggables { get; set; }
        public ICollection<TaskTaggableComponentData> TaskTaggables { get; set; }
    }
}
