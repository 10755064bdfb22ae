/*
 * Exception for a change to a locked entity. It keeps the entity and the lock info it clashed
 * with, and builds its message from the lock's root type.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Data;


namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model
{
    public sealed class EntityLockedException : EditException
    {
        private IAggregateRoot entity;
        private ILockInfo @lock;

        public EntityLockedException(IAggregateRoot entity, ILockInfo @lock)
        {
            this.entity = entity ?? throw new ArgumentNullException(nameof(entity));
            this.@lock = @lock ?? throw new ArgumentNullException(nameof(@lock));
        }

        /// <summary>
        /// Assumes the entity is an AggregateRoot; any other IAggregateRoot implementation makes
        /// this cast throw.
        /// </summary>
        public override EntityId Id =>((AggregateRoot)entity).Id;


        public EntityId Root => @lock.Root;

        public LockAggregateType RootType => @lock.RootType;
        

        protected override string GetMessage()
        {
            // Every root type other than PBS is reported as a Task.
            return "Unable to change a locked " + (RootType == LockAggregateType.PBS ? "PBS." : "Task.");
        }
    }
}
