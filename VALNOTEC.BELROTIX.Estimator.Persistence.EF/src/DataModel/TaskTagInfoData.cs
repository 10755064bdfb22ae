/*
 * Link row joining one task taggable component to one access tag through ComponentId and TagId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskTagInfoData
    {
        public Guid ComponentId { get; set; }
        public Guid TagId { get; set; }
        public TaskTaggableComponentData Component { get; set; }
        public AccessTagData Tag { get; set; }
    }
}
