/*
 * Link row joining one proposal taggable component to one access tag through ComponentId and
 * TagId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalTagInfoData
    {
        public Guid ComponentId { get; set; }
        public Guid TagId { get; set; }
        public ProposalTaggableComponentData Component { get; set; }
        public AccessTagData Tag { get; set; }
    }
}
