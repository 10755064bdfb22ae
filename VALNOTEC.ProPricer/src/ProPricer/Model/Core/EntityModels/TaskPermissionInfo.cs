/*
 * Provides the base entity that stores per-user permission overrides for a parent entity. It has
 * no collection of its own: its id and lock key are taken from the parent, and its parent
 * collection is null. On save, it requests read locks for every user that has an override and
 * pushes them into the transaction before the base save. Consecutive update modifications for the
 * same type are merged into one list entry. Within that entry, a newer record replaces an older
 * record with the same id.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    [BMRedirectParent]
    public abstract partial class TaskPermissionInfo<TParent, TObject> : BusinessEntity<TaskPermissionInfoData, TaskPermissionInfoDataBuffer, BOEditContext<TaskPermissionInfoDataBuffer>>, ICoreTaskPermissionInfo, IParentContent
        where TParent : BusinessEntity
        where TObject : TaskPermissionInfo<TParent, TObject>
    {
        /// <summary>
        /// Each closed generic type has its own copy of this field. The static constructor adds Add
        /// only for DefaultTaskPermissionInfo, which gives Access|Edit|Delete|Add there and
        /// Access|Edit|Delete for every other type.
        /// </summary>
        public static readonly PermissionSet ApplicablePermissions = PermissionSet.Access | PermissionSet.Edit | PermissionSet.Delete;

        private TParent parent;

        static TaskPermissionInfo()
        {
            if (typeof(TObject) == typeof(DefaultTaskPermissionInfo))
            {
                ApplicablePermissions |= PermissionSet.Add;
            }
        }

        #region Intialization

        internal TaskPermissionInfo()
        {
        }

        /// <summary>
        /// The parent is stored before the base pre-initialization hook runs. The id is then copied
        /// from the parent, so this object and its parent share one id.
        /// </summary>
        protected void OnPreinitialize(TParent parent)
        {
            this.parent = parent;

            OnPreInitialize();
            id = parent.Id;
        }
        #endregion // Initialization

        #region Public Members

        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<TObject>();
        }

        protected override BODescriptor GetComponentDescriptor()
        {
            return GetDescriptor();
        }

        public TParent Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Always null, because these objects do not live in a collection.
        /// </summary>
        public Null ParentCollection
        {
            get { return null; }
        }

        internal TParent ParentEntity
        {
            get { return parent; }
        }

        protected sealed override CoreObject GetParentObject()
        {
            return parent;
        }

        protected sealed override CoreCollection GetParentCollection()
        {
            return null;
        }

        internal sealed override Modification GetUpdateCommand(TaskPermissionInfoData data)
        {
            return new UpdateModification(id, data);
        }
		#endregion // Public Members

		#region Protected Members

        protected override void OnInitializeNew()
        {
        }

        protected override void UpdateContent(TaskPermissionInfoData source)
        {
            dataBuffer.UpdateContent(source);
        }

        protected override void PushContent(TaskPermissionInfoData target)
        {
            dataBuffer.PushContent(target);
        }

        protected override void OnSave(Transaction transaction)
        {
            LockRequest lockRequest = new LockRequest();

            // Each user that has an override in the buffer gets a read-lock request.
            foreach (User user in dataBuffer.itemSet.Keys)
            {
                PutComponentLocks(user, ref lockRequest, LockType.Read);
            }

            // PutLocks is called only when at least one lock was requested. With no overrides,
            // nothing is pushed onto the transaction.
            LockSet lockSet = (lockRequest.Count > 0) ? DataManager.PutLocks(lockRequest) : null;

            if (lockSet != null)
            {
                transaction.Push(lockSet, true);
            }

            base.OnSave(transaction);
        }

        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
        }

        #region Events

        public event EventHandler Changed;

        protected override void OnChanged()
        {
            base.OnChanged();
            // Base change handling runs before subscribers to Changed are notified.
            Changed?.SafeInvoke(this);
        }

        #endregion // Events

        protected sealed override BOValidationRule[] GetValidationRules()
        {
            // This type declares no validation rules.
            return Array<BOValidationRule>.Empty;
        }

        protected sealed override LockKey GetLockKey()
        {
            // The lock is keyed by TObject and the parent's id, matching the id taken in
            // OnPreinitialize.
            return LockKey.Create<TObject>(parent.Id);
        }
        #endregion // Protected Members

        #region Private Members

        private sealed class UpdateModification : Modification.EntityUpdate<TObject, TaskPermissionInfoData>
        {
            internal UpdateModification(EntityId id, TaskPermissionInfoData data)
                : base(id, data)
            {
            }

            #region Overrides
            /// <summary>
            /// A new update is appended only when the list is empty or its last item is not an
            /// UpdateModification. Otherwise it is merged into that last item.
            /// </summary>
            internal override void AddTo(ModificationList target)
            {
                if ((target.items.Count == 0) || !Merge(target.items.GetAtBack() as UpdateModification, this))
                {
                    target.items.Add(this);
                }
            }
            #endregion // Overrides

            /// <summary>
            /// For each source record, the last target record with the same id is removed and the
            /// source record is appended. For example, a target holding A,B merged with a source
            /// holding B becomes A followed by the new B. A null target answers false, so the
            /// caller appends instead.
            /// </summary>
            private static bool Merge(UpdateModification target, UpdateModification source)
            {
                if (target == null)
                {
                    return false;
                }

                foreach (DataRecord<TaskPermissionInfoData> sourceItem in source.dataSet)
                {
                    for (Int32 targetIndex = target.dataSet.Count - 1; targetIndex >= 0; targetIndex--)
                    {
                        if (sourceItem.Id == target.dataSet[targetIndex].Id)
                        {
                            target.dataSet.Items.RemoveAt(targetIndex);
                            break;
                        }
                    }

                    target.dataSet.Add(sourceItem);
                }

                return true;
            }
        }
        #endregion // Private Members

        #region Nested Types

        #region Descriptor

        internal sealed class Descriptor : BODescriptor
        {
            public Descriptor()
            {
            }
        }

        #endregion // Descriptor

        #endregion // Nested Types
    }
}
