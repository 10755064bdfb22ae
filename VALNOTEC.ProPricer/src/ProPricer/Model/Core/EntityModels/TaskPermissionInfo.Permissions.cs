/*
 * Gives per-user permission overrides for a parent entity. The overrides are stored in the data
 * buffer as a map from user to PermissionSet. Each public member opens the synchronization scope
 * first. Read members require this object and the user to be accessible. Write members also
 * require an active edit and the subclass's approval through CanSetPermissionsCore. Writes are
 * limited to ApplicablePermissions and call ContentChanged only when the buffer reports a change.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    public partial class TaskPermissionInfo<TParent, TObject>
    {
        #region Public Members

        /// <summary>
        /// Answers true when the buffer holds an override for at least one user.
        /// </summary>
        public bool ContainsOverrides()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsAccessible();
                return !dataBuffer.IsEmpty();
            }
        }

        public bool ContainsOverrides(User user)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanGetPermissions(user);
                return dataBuffer.Contains(user);
            }
        }

        public PermissionSet GetPermissions(User user)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanGetPermissions(user);
                return dataBuffer.GetPermissions(user);
            }
        }

        public PermissionSet GetActualPermissions(User user)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanGetPermissions(user);
                return dataBuffer.GetActualPermissions(user);
            }
        }

        /// <summary>
        /// Unlike the other members, this one answers false for a null user instead of throwing. It
        /// does not require an active edit, so it only tells whether the user and subclass rules
        /// allow a change.
        /// </summary>
        public bool CanSetPermissions(User user)
        {
            if (user == null)
            {
                return false;
            }

            using (this.OpenSynchronizationScope())
            {
                return user.IsAccessible() && CanSetPermissionsCore(user);
            }
        }

        public void SetPermissions(User user, PermissionSet value)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanSetPermissions(user);

                // Bits outside ApplicablePermissions are dropped. For example, passing Access|Add
                // to a type whose set is Access|Edit|Delete stores only Access.
                if (dataBuffer.SetPermissions(user, value & ApplicablePermissions))
                {
                    ContentChanged();
                }
            }
        }

        public void SetPermissions(User user, PermissionSet items, Boolean value)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanSetPermissions(user);

                // Only the masked items are switched to the given value, and any other bits in the
                // user's entry are left to the buffer.
                if (dataBuffer.SetPermissions(user, items & ApplicablePermissions, value))
                {
                    ContentChanged();
                }
            }
        }

        public void Reset(User user)
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureCanSetPermissions(user);

                if (dataBuffer.Reset(user))
                {
                    ContentChanged();
                }
            }
        }

        /// <summary>
        /// Clears the overrides for all users. This needs only an active edit, with no user check
        /// or CanSetPermissionsCore check.
        /// </summary>
        public void Reset()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                
                if (dataBuffer.Reset())
                {
                    ContentChanged();
                }
            }
        }
        #endregion // Public Members

        #region Private Members

        private void EnsureCanGetPermissions(User user)
        {
            EnsureIsAccessible();
            EnsureIsValid(user);
        }

        /// <summary>
        /// The edit check comes first, then the null and accessibility check on the user, then the
        /// subclass rule.
        /// </summary>
        private void EnsureCanSetPermissions(User user)
        {
            EnsureIsEditing();
            EnsureIsValid(user);
            EnsureStateCondition(CanSetPermissionsCore(user));
        }

        private static void EnsureIsValid(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            user.EnsureIsAccessible();
        }

		#endregion // Private Members

		/// <summary>
		/// Reads the buffer's effective permissions for the workspace's current user. It does this
		/// directly, without opening the synchronization scope or running the checks used by
		/// GetActualPermissions.
		/// </summary>
		internal PermissionSet GetCurrentUserPermissions()
		{
			return this.dataBuffer.GetActualPermissions(this.ParentWorkspace.CurrentUser);
		}

		#region Abstract Members

		protected abstract bool CanSetPermissionsCore(User user);
        protected abstract PermissionSet GetDefaultPermissions(User user);
        internal abstract bool IsActive();
        #endregion // Abstract Members

        #region Permissions

        /// <summary>
        /// The permissions on this object itself come from the security manager for the
        /// Proposal_TaskPermissionInfo target, evaluated against the parent proposal.
        /// </summary>
        protected sealed override PermissionSet GetPermissionsCore()
        {
            return SecurityManager.GetPermissions(SecurityTarget.Proposal_TaskPermissionInfo, ParentProposal);
        }

        #endregion
    }
}
