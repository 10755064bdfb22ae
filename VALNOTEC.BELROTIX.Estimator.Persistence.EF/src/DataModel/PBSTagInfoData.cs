/*
 * Link row joining one PBS taggable component to one access tag through ComponentId and TagId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PBSTagInfoData
    {
        public Guid ComponentId { get; set; }
        public Guid TagId { get; set; }
        public PBSTaggableComponentData Component { get; set; }
        public AccessTagData Tag { get; set; }
    }
}
