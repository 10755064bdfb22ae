/*
 * Records a lock taken within a proposal: the locked source and its LockAggregateType, the
 * optional locking user and name, the zone timestamp of locking, and the LockObjectSnapshot
 * entries it covers.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Lock
{
   
    public sealed class EntityLockSnapshot
    {      
        //--- Full state.
        public Guid Id;

        public Guid Proposal; 

        public Guid Source; 

        public Guid? User; 

        public LockAggregateType SourceType; 

        public string UserName; 
        
        public ZoneTimestamp LockedIn; 

        /// <summary>
        /// Typed as IEnumerable, so consumers can enumerate it but not index or add to it through
        /// this field.
        /// </summary>
        public IEnumerable<LockObjectSnapshot> Locks;
    }
}
