/*
 * Models the workflow roles of a Proposal, the users assigned to each role, and the role
 * collection that can be rebuilt from the workspace's proposal defaults. A WorkflowRole keeps
 * name, description and allowed actions in its data buffer and keeps an admin flag outside it.
 * That flag makes Name and AllowedActions read-only, blocks deletion and exempts the role from the
 * unique-key rule. RoleUserBuffer maps each task data buffer to the role user chosen for that
 * task. SetRoleUser keeps this map and the task's reference field in step, and the deletion checks
 * of both roles and role users consult it. WorkflowRoleCollection.ApplyDefaults matches, adds,
 * updates and prunes roles inside one transaction while the LoadingDefaults state flag is set.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.Core.Security;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    #region WorkflowRole
    [BODescriptorType(typeof(Descriptor))]
    public sealed class WorkflowRole : UniqueNamedEntity<Proposal, WorkflowRoleCollection, WorkflowRole, WorkflowRoleData, WorkflowRoleDataBuffer, BOEditContext<WorkflowRoleDataBuffer>>.BMObject
    {
        #region Fields
        internal WorkflowRoleUserCollection users;
        /// <summary>
        /// Loaded by UpdateContent or set when ApplyDefaults creates a role; nothing else shown
        /// writes it. It lives outside the data buffer, so MasterDataEquals never compares it and a
        /// change to it does not set the Master modification flag.
        /// </summary>
        internal bool isAdmin;
        #endregion

        #region Collections
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public WorkflowRoleUserCollection Users
        {
            // Resolved on each access through the parent collection's manager, so the users come
            // from the manager rather than from the users field.
            get { return this.SubEntityManager.User.ResolveCollection(this); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IEnumerable<WorkflowRoleUser> CoreUsers
        {
            get { return this.Users.GetSafeIterator<WorkflowRoleUser>(); }
        }
        #endregion

        #region Buffers
        /// <summary>
        /// Keyed by a task's data buffer, with the role user picked for that task under this role
        /// as the value. SetRoleUser maintains it, DisposeChildContent empties it, and
        /// EnsureCanDelete refuses deletion while it has entries and the proposal has tasks.
        /// </summary>
        internal MapBuffer<TaskDataBuffer, WorkflowRoleUser> RoleUserBuffer = new MapBuffer<TaskDataBuffer, WorkflowRoleUser>();
        #endregion

        #region Constructors

        private WorkflowRole() { }
        #endregion

        internal WorkflowRoleManager SubEntityManager
        {
            get { return this.parentCollection.Manager; }
        }

        #region Security
        protected override PermissionSet GetPermissionsCore()
        {
            // Combines the base permissions with the proposal-level workflow role permissions; the
            // collection derives its permissions the same way.
            return SecurityDescriptor.DerivePermissions(
                        base.GetPermissionsCore(),
                        this.ComponentContext.GetPermissions(SecurityTarget.Proposal_WorkflowRoleInfo));
        }
        #endregion

        #region Data Transfer
        protected sealed override void UpdateContent(WorkflowRoleData source)
        {
            // The standard fields go into the buffer first. Then the admin flag goes into the
            // field and AllowedActions into the buffer; PushContent mirrors this in the same
            // order.
            BOStandardDataBuffer.UpdateContent(this.dataBuffer, source);

            this.isAdmin = source.IsAdmin;

            this.dataBuffer.AllowedActions = source.AllowedActions;
        }

        protected sealed override void PushContent(WorkflowRoleData target)
        {
            BOStandardDataBuffer.PushContent(this.dataBuffer, target);

            target.IsAdmin = this.isAdmin;

            target.AllowedActions = this.dataBuffer.AllowedActions;
        }
        #endregion

        #region Modification

        // tracks modified flag
        protected override void UpdateModificationFlags()
        {
            // The Master flag is set whenever the buffer differs from the original snapshot held
            // by the edit context. Editing a value and then restoring it therefore clears the flag
            // again.
            this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
        }

        private static bool MasterDataEquals(WorkflowRoleDataBuffer x, WorkflowRoleDataBuffer y)
        {
            // Compares the standard buffer fields plus AllowedActions. Example: if only
            // AllowedActions changes, this returns false and the Master flag is set.
            return BOStandardDataBuffer.Equals(x, y)
                && x.AllowedActions == y.AllowedActions;
        }
        #endregion

        #region Deletion
        protected override bool IsDeletableCore()
        {
            // disallow deletion of admin role
            return base.IsDeletableCore() && !this.isAdmin;
        }

        // ensures this workflow role can be deleted
        internal override void EnsureCanDelete()
        {
            // The base checks run first. After them come the local reference checks, then the
            // server round trip, and last the task assignment check.
            base.EnsureCanDelete();

            // A reference blocks deletion only when its owner is a step notification or step role
            // whose parent step is still accessible. References from inaccessible steps and from
            // other owner types are passed over.
            IEnumerable<IBOReference> referencingProperties = this.ReferenceManager.GetActiveReferences(this);

            foreach (IBOReference reference in referencingProperties)
            {
                WorkflowStepNotification notification = reference.Owner as WorkflowStepNotification;

                if (notification != null && notification.Parent.IsAccessible())
                {
                    throw new ProPricerException(String.Format(BOExceptionMessage.WorkflowRole_CannotDelete_NotificationRef, this.dataBuffer.Name, notification.Parent.Name));
                }

                WorkflowStepRole stepRole = reference.Owner as WorkflowStepRole;

                if (stepRole != null && stepRole.Parent.IsAccessible())
                {
                    throw new ProPricerException(String.Format(BOExceptionMessage.WorkflowRole_CannotDelete_StepRef, this.dataBuffer.Name, stepRole.Parent.Name));
                }
            }

            // This queries the server, so any log entry that names this role blocks deletion even
            // when no local reference remains.
            if (this.AnyWorkflowLogEntries())
            {
                throw new ProPricerException(String.Format(BOExceptionMessage.WorkflowRole_CannotDelete, this.dataBuffer.Name));
            }

            // Both conditions must hold. Example: with zero tasks, leftover entries in
            // RoleUserBuffer do not block deletion; with tasks present, any entry does.
            if (this.Parent.Tasks.CoreCount != 0 && this.RoleUserBuffer.Count != 0)
            {
                throw new ProPricerException(String.Format(BOExceptionMessage.WorkflowRole_Used, this.dataBuffer.Name));
            }
        }

        protected override void DisposeChildContent()
        {
            // The task-to-user map is emptied before the base class disposes child content.
            this.RoleUserBuffer.TrimToZero();

            base.DisposeChildContent();
        }
        #endregion

        #region Validation

        /// <summary>
        /// Shared by every role: the name is required and must be unique among the proposal's
        /// roles.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
                                                                   {
                                                                       new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                                                                       new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
                                                                   };

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        protected override bool IgnoreUniqueKeyRule()
        {
            // Returns true only for the admin role, so it is left out of the unique-key check.
            // FindUserDefined likewise ignores admin roles when it matches by name.
            return this.isAdmin;
        }

        #endregion

        #region Descriptor

        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Maps Name, Description and AllowedActions to their shared descriptors; every other
            /// id falls back to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return Properties.NameProperty.GetDescriptor();
                }

                if (propertyId == PropertyIds.Description)
                {
                    return Properties.DescriptionProperty.GetDescriptor();
                }

                if (propertyId == PropertyIds.AllowedActions)
                {
                    return Properties.AllowedActionsProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Search Properties

        #region Name

        public string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region Description

        public string Description
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region AllowedActions

        public WorkflowAllowedActions AllowedActions
        {
            get { return Properties.AllowedActionsProperty.GetDescriptor().GetValue(this); }
            set { Properties.AllowedActionsProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region IsAdministrator

        public bool IsAdministrator
        {
            // There is no setter; the flag changes only through UpdateContent or role creation in
            // ApplyDefaults.
            get { return this.isAdmin; }
        }



        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Checks whether there is any entries in the <see cref="WorkflowLogEntry"/> table
        /// that are referencing this <see cref="WorkflowRole"/>.
        /// </summary>
        public bool AnyWorkflowLogEntries()
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                // The server command result is returned as an object and cast to bool; the
                // synchronization scope is held for the call.
                bool result = (bool)this.DataManager.ExecuteServerCommand(new AnyWorkflowLogEntriesForRole(this.id));

                return result;
            }
        }
        #endregion

        #region Internal
        internal WorkflowRoleUser GetRoleUser(TaskDataBuffer owner)
        {
            WorkflowRoleUser roleUser;
            // Returns null when the task has no role user recorded for this role.
            if (RoleUserBuffer.TryGetValue(owner, out roleUser))
            {
                return roleUser;
            }

            return null;
        }

        internal void SetRoleUser(TaskDataBuffer owner, WorkflowRoleUser roleUser)
        {
            int index = this.RoleUserBuffer.IndexOfKey(owner);
            // prev is null when the task has no entry, so index is negative exactly when prev is
            // null.
            WorkflowRoleUser prev = index >= 0 ? this.RoleUserBuffer.GetAt(index).Value : null;

            // Setting the same value again returns early, so the reference field and the buffer
            // are not touched.
            if (roleUser == prev)
            {
                return;
            }

            // The task's reference tracking moves from the old role user to the new one before the
            // map is updated.
            owner.SetReferenceField(ref prev, roleUser);

            if (roleUser == null)
            {
                // Here roleUser is null and differs from prev, so prev is non-null and index is a
                // valid position.
                this.RoleUserBuffer.RemoveAt(index);
            }
            else if (index >= 0)
            {
                // The task already had a role user, so the value is replaced in place and the key
                // keeps its position.
                this.RoleUserBuffer.SetValueAt(index, roleUser);
            }
            else
            {
                this.RoleUserBuffer.Add(owner, roleUser);
            }
        }
        #endregion
        #region Properties
        #region Implementations

        #region NameProperty
        #region Descriptor

        public abstract partial class Properties : BusinessObject.Properties
        {
            protected Properties() { }

            public sealed class NameProperty : BONamePropertyDescriptor<WorkflowRole>
            {
                #region Descriptor
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NameProperty() { }
                #endregion

                #region Public Methods
                /// <summary>
                /// Read-only is not fixed at the context level; whether it applies is decided per
                /// role by the overload below.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic<bool>(false);
                }

                protected override bool CoreIsReadOnly(WorkflowRole component)
                {
                    // The admin role's name is read-only; the default roles are matched by this
                    // name.
                    return component.isAdmin;
                }

                protected override BOPropertyValue<String> CoreGetValue(WorkflowRole component)
                {
                    return component.dataBuffer.Name;
                }

                /// <summary>
                /// Writes straight to the buffer; validation and the modification flag are handled
                /// through the rules and UpdateModificationFlags.
                /// </summary>
                protected override void CoreSetValue(WorkflowRole component, BOPropertyValue<String> value)
                {
                    component.dataBuffer.Name = value.Value;
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region DescriptionProperty
        #region Descriptor

        public partial class Properties
        {
            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<WorkflowRole>
            {
                #region Descriptor
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty() { }
                #endregion

                #region Public Methods
                protected override BOPropertyValue<String> CoreGetValue(WorkflowRole component)
                {
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(WorkflowRole component, BOPropertyValue<String> value)
                {
                    component.dataBuffer.Description = value.Value;
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region AllowedActionsProperty
        #region Descriptor

        public partial class Properties
        {
            public sealed class AllowedActionsProperty : BOEnumPropertyDescriptor<WorkflowRole, WorkflowAllowedActions>
            {
                #region Descriptor
                private static readonly AllowedActionsProperty sharedDescriptor = new AllowedActionsProperty();

                public static AllowedActionsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private AllowedActionsProperty() : base(PropertyIds.AllowedActions) { }
                #endregion

                #region Public Methods
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic<bool>(false);
                }

                /// <summary>
                /// As with Name, the admin role's allowed actions cannot be changed through the
                /// descriptor.
                /// </summary>
                protected override bool CoreIsReadOnly(WorkflowRole component)
                {
                    return component.isAdmin;
                }

                protected override BOPropertyValue<WorkflowAllowedActions> CoreGetValue(WorkflowRole component)
                {
                    return component.dataBuffer.AllowedActions;
                }

                protected override void CoreSetValue(WorkflowRole component, BOPropertyValue<WorkflowAllowedActions> value)
                {
                    component.dataBuffer.AllowedActions = value.Value;
                }
                #endregion

                #region Overrides
                protected override bool IsDefined(WorkflowAllowedActions value)
                {
                    // A value is defined only when every set bit falls inside All. A value
                    // combining allowed flags passes, while any bit outside All makes the masked
                    // value differ and the check fail.
                    return (value & WorkflowAllowedActions.All) == value;
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #endregion
        #endregion
    }
    #endregion

    #region WorkflowRoleUserCollection
    /// <summary>
    /// Holds the users assigned to one workflow role; its manager comes from the base collection.
    /// </summary>
    public sealed class WorkflowRoleUserCollection : BusinessEntity<WorkflowRole, WorkflowRoleUserCollection, WorkflowRoleUser, WorkflowRoleUserData, WorkflowRoleUserDataBuffer, BOEditContext<WorkflowRoleUserDataBuffer>>.BMCollection
    {
        #region Constructors


        private WorkflowRoleUserCollection() { }
        #endregion

        #region Manager

        internal WorkflowRoleUserManager Manager
        {
            get { return (WorkflowRoleUserManager)base.Manager; }
        }
        #endregion

        #region Methods

        public bool Contains(User user)
        {
            // A linear scan comparing User by reference; it returns false for an empty collection.
            foreach (WorkflowRoleUser roleUser in this.items)
            {
                if (roleUser.User == user)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
    #endregion

    #region WorkflowRoleUser
        [BODescriptorType(typeof(Descriptor))]
        [BMCollectionIsLockable(false)]
        [BMObjectIsLockable(false)]
        public sealed class WorkflowRoleUser : BusinessEntity<WorkflowRole, WorkflowRoleUserCollection, WorkflowRoleUser, WorkflowRoleUserData, WorkflowRoleUserDataBuffer, BOEditContext<WorkflowRoleUserDataBuffer>>.BMObject
        {
            #region Constructors


            private WorkflowRoleUser() { }
            #endregion

            #region Data Transfer

            protected override void UpdateContent(WorkflowRoleUserData source)
            {
                // The stored user id is resolved to a User entity through the system-wide user
                // manager.
                this.dataBuffer.User = SystemEntityManager.User.Resolve(source.UserId.Value);
            }

            protected override void PushContent(WorkflowRoleUserData target)
            {
                // Only the user's id is written back to the data object.
                target.UserId = this.dataBuffer.User.Id;
            }
            #endregion

            #region Deletion

            internal override void EnsureCanDelete()
            {
                base.EnsureCanDelete();

                // The map lookup runs only when the proposal has tasks. It blocks deletion while
                // any task of the parent role still maps to this role user.
                if (this.Parent.Parent.Tasks.CoreCount != 0)
                {
                    var pair = this.Parent.RoleUserBuffer.Find(item => item.Value == this);

                    if (pair.HasValue)
                    {
                        throw new ProPricerException(String.Format(BOExceptionMessage.WorkflowRoleUser_Used, this.dataBuffer.User.DataBuffer.Name));
                    }
                }
            }
            #endregion
            #region Modification

            // tracks modified flag
            protected override void UpdateModificationFlags()
            {
                // Only a change of User sets the Master flag, since MasterDataEquals compares
                // nothing else.
                this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
            }

            private static bool MasterDataEquals(WorkflowRoleUserDataBuffer x, WorkflowRoleUserDataBuffer y)
            {
                return x.User == y.User;
            }
            #endregion

            #region Validation

            /// <summary>
            /// Shared by all role users: a user is required and may appear only once within a role.
            /// </summary>
            private static readonly BOValidationRule[] rules = new BOValidationRule[] 
                                                                   {
                                                                       new BORequiredPropertyRule(UserProperty.GetDescriptor()),
                                                                       new BOUniqueKeyRule<User>(UserProperty.GetDescriptor())
                                                                   };

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }
        #endregion

        #region Descriptor

        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.User)
                {
                    return UserProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }
        #endregion

        #region Search Properties

        #region User

        public User User
        {
            get { return UserProperty.GetDescriptor().GetValue(this); }
            set { UserProperty.GetDescriptor().SetValue(this, value); }
        }
        #endregion
        #endregion

        #region Properties

        #region Implementations

        #region UserProperty

        public sealed class UserProperty : BOReferencePropertyDescriptor<WorkflowRoleUser, User>
        {
            #region Descriptor
            private static readonly UserProperty sharedDescriptor = new UserProperty();

            public static UserProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private UserProperty() : base(PropertyIds.User) { }
            #endregion

            #region Public Methods
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                // Always required, which matches the required rule above.
                return true;
            }

            protected override BOPropertyValue<User> CoreGetValue(WorkflowRoleUser component)
            {
                return component.dataBuffer.User;
            }

            protected override void CoreSetValue(WorkflowRoleUser component, BOPropertyValue<User> value)
            {
                component.dataBuffer.User = value.Value;
            }
            #endregion
        }
        #endregion

        #endregion
        #endregion
    }
    #endregion

    #region WorkflowRoleCollection
    public sealed class WorkflowRoleCollection : UniqueNamedEntity<Proposal, WorkflowRoleCollection, WorkflowRole, WorkflowRoleData, WorkflowRoleDataBuffer, BOEditContext<WorkflowRoleDataBuffer>>.BMCollection
    {
        #region Constructors

        private WorkflowRoleCollection() { }
        #endregion

        #region Manager

        internal WorkflowRoleManager Manager
        {
            get { return (WorkflowRoleManager)base.Manager; }
        }
        #endregion

        #region Security

        protected override PermissionSet GetPermissionsCore()
        {
            // Uses the same permission source as each WorkflowRole.
            return SecurityDescriptor.DerivePermissions(
                        base.GetPermissionsCore(),
                        this.ComponentContext.GetPermissions(SecurityTarget.Proposal_WorkflowRoleInfo));
        }
        #endregion

        #region Restore Defaults

        public void RestoreDefaults()
        {
            using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
            {
                // Refuses to run while the collection cannot be modified or is being edited,
                // before any default is applied.
                this.EnsureCanModify();
                this.EnsureStateCondition(!this.IsEditing());

                // ApplyDefaults sets this flag again and clears it in its finally block, so it is
                // off once ApplyDefaults returns.
                this.SetStateFlags(StateFlags.LoadingDefaults, true);
                this.ApplyDefaults();
                // Listeners get a single Reset notification after the whole rebuild rather than
                // one per role.
                this.ContentChanged(CoreCollectionChangedEventArgs.Reset);
            }
        }

        internal void InitializeDefaults()
        {
            // Unlike RestoreDefaults, this skips the modify and editing checks and raises no Reset
            // notification.
            this.ApplyDefaults();
        }

        private void ApplyDefaults()
        {
            // Property security stays suppressed for the whole rebuild and is restored when the
            // scope ends.
            using (SecurityContext.CurrentScope propertySecurity = SecurityContext.CurrentScope.SuppressPropertySecurity())
            {
                DefaultWorkflowRoleCollection defaults = this.ParentWorkspace.ProposalDefaults.WorkflowRoles;

                this.SetStateFlags(StateFlags.LoadingDefaults, true);

                Transaction transaction = this.BeginTransaction();
                try
                {
                    foreach (DefaultWorkflowRole source in defaults.items)
                    {
                        // The admin default matches the existing admin role; every other default
                        // matches a non-admin role with the same name, or nothing.
                        WorkflowRole role = source.IsAdministrator ? this.AdministratorRole : this.FindUserDefined(source.Name);

                        try
                        {
                            if (role == null)
                            {
                                // Name and admin flag are set only on a newly added role.
                                // Description and allowed actions are overwritten whether the role
                                // is new or existing.
                                role = this.AddNew(null);

                                role.isAdmin = source.IsAdministrator;
                                role.DataBuffer.Name = source.Name;
                            }
                            else
                            {
                                role.BeginEdit(null);
                            }

                            role.DataBuffer.Description = source.Description;
                            role.DataBuffer.AllowedActions = source.AllowedActions;

                            role.EndEdit(null);
                        }
                        catch
                        {
                            // The open edit is cancelled and the exception rethrown. Commit is
                            // then skipped, and the finally block disposes the transaction without
                            // committing it.
                            if (role != null)
                            {
                                role.CancelEdit(null);
                            }

                            throw;
                        }
                    }

                    // Pruning runs only when there are more roles than defaults. It walks
                    // backwards so that a deletion does not shift entries not yet visited, and it
                    // deletes non-admin roles whose name has no default.
                    if (this.Count > defaults.Count)
                    {
                        for (int i = items.Count - 1; i >= 0; i--)
                        {
                            WorkflowRole existing = items[i];

                            if (!existing.isAdmin)
                            {
                                if (defaults.FindUserDefined(existing.DataBuffer.Name) == null)
                                {
                                    existing.Delete(null);
                                }
                            }
                        }
                    }

                    transaction.Commit();
                }
                finally
                {
                    transaction.Dispose();

                    // The flag is cleared even when applying defaults fails.
                    this.SetStateFlags(StateFlags.LoadingDefaults, false);
                }
            }
        }
        #endregion

        #region Public Methods

        internal WorkflowRole FindUserDefined(String name)
        {
            // Several roles may share a name because the admin role is exempt from the unique-key
            // rule. The first non-admin match is returned, or null if none exists.
            foreach (WorkflowRole role in this.nameIndex.FindAll(name))
            {
                if (!role.isAdmin)
                {
                    return role;
                }
            }

            return null;
        }
        #endregion

        #region Private Properties

        internal WorkflowRole AdministratorRole
        {
            // A linear scan returning the first admin role, or null when the collection has none;
            // ApplyDefaults then adds one.
            get { return items.FirstOrDefault(item => item.isAdmin); }
        }
        #endregion
    }
    #endregion
}
