/*
 * Link row joining one taggable user to one access tag through TaggableUserId and TagId.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class UserTagInfoData
    {
        public Guid TaggableUserId { get; set; }
        public Guid TagId { get; set; }
        public UserTaggableData TaggableUser { get; set; }
        public AccessTagData Tag { get; set; }
    }
}
