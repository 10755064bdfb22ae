/*
 * Wraps a user, by SourceId, as something that can be tagged, and holds that user's tag links.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class UserTaggableData
    {
        public Guid Id { get; set; }
        public Guid SourceId { get; set; }
        public ICollection<UserTagInfoData> Tags { get; set; }
        public UserData User { get; set; }
    }
}
