/*
 * One locked object inside an entity lock: a source identifier and its kind.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Lock
{
    
    public sealed class LockObjectSnapshot
    {

        //--- Full state.

        public Guid Source; 

        public LockAggregateType Type;
    }
}
