/*
 * Describes one lock within a proposal, marked by a RootId and a byte Type, and fans out to six
 * link-row collections that tie it to breakdown-structure nodes, tasks, resource estimates,
 * resource aliases, travels and travel estimates. Each link row pairs this lock's Id with the id
 * of one locked item.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class EntityLockData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public Guid RootId { get; set; }
        /// <summary>
        /// UserId is nullable, and UserName and LockedIn are kept as plain text, so a lock can
        /// still show who holds it and where even when no user row is linked.
        /// </summary>
        public Guid? UserId { get; set; }
        public byte Type { get; set; }

        public string UserName { get; set; }
        public string LockedIn { get; set; }
        public ProposalData ProposalData { get; set; }
        public ICollection<PBSLockObjectData> PBSLockObjects { get; set; }
        public ICollection<TaskLockObjectData> TaskLockObjects { get; set; }
        public ICollection<ResourceEstimateLockObjectData> ResourceEstimateLockObjects { get; set; }
        public ICollection<ResourceAliasLockObjectData> ResourceAliasLockObjects { get; set; }
        public ICollection<TravelLockObjectData> TravelLockObjects { get; set; }
        public ICollection<TravelEstimateLockObjectData> TravelEstimateLockObjects { get; set; }
        public UserData User { get; set; }
    }
}
