/*
 * Stores a named, described access tag and reaches the proposal, PBS, task and user items that
 * carry it through four separate link-row collections, one for each kind of tagged item.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class AccessTagData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ICollection<ProposalTagInfoData> ProposalTags { get; set; }
        public ICollection<PBSTagInfoData> PBSTags { get; set; }
        public ICollection<TaskTagInfoData> TaskTags { get; set; }
        public ICollection<UserTagInfoData> UserTags { get; set; }
    }
}
