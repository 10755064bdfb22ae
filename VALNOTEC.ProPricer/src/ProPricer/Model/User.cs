/*
 * Represents a workspace user as a business entity: its login type, login name, person name, role,
 * password, email, shutdown timeout and access tags live in a data buffer, which is filled from
 * and written back to the UserData DTO according to data flags. Public properties read and write
 * through shared static property descriptors, which add validation, range, read-only and undefined
 * rules; the nested Descriptor maps property ids to them. Proposal, locked-proposal and project
 * permission views are built lazily on first access, opened only for the current user and disposed
 * with the user. Password changes run inside a dedicated edit client, and while it is current,
 * EnsureCanEdit and OnChanged skip the base handling. Copying exports the content and clears the
 * password change date and login statistics before importing it into the target.
 */
namespace VALNOTEC.ProPricer.Model {
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using Data;
    using Data.Core;
    using Data.Core.DTO;
    using Model.Core;
    using Model.Core.DataBuffers;
    using Model.Core.EntityModels;
    using Model.Core.Managers;
    using Model.General;
    using Model.General.Rules;
    using Model.Operations;
    using ServiceModel.Security;

    /// <summary>
    /// The generic base ties the user to a Workspace parent, a UserCollection, the UserData DTO
    /// used by UpdateContent and PushContent, and the UserDataBuffer held in dataBuffer.
    /// </summary>
    [BODescriptorType(typeof(User.Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class User : UniqueNamedEntity<Workspace, UserCollection, User, UserData, UserDataBuffer, BOEditContext<UserDataBuffer>>.BMObject,
        IStandardObject, INameProvider,
        ICopyable<User>,
        ICopyProcessor<User, CopyOptions> {
        /// <summary>
        /// Login count is kept outside dataBuffer. UpdateContent fills it only when the Master1
        /// flag is present, and PushContent never writes it back, so the model can only read it.
        /// </summary>
        private int                                       logins;
        /// <summary>
        /// Last login time follows the same rule as logins: it is loaded only with the Master1 flag
        /// and never pushed back.
        /// </summary>
        private TimeFrame?                                lastLogin;
        /// <summary>
        /// The three permission views stay null until their property is first read, and they are
        /// disposed and reset to null in OnDispose or after a failed Open.
        /// </summary>
        private ProposalPermissionInfoUserView            proposalPermissionInfo;
        private LockedProposalPermissionInfoUserView      lockedProposalPermissionInfo;
        private ProjectPermissionInfoUserView             projectPermissionInfo;

        private User() {}

        /// <summary>
        /// Sets the defaults for a brand-new user after the base and the standard buffer fields
        /// have been initialised. The login type comes from the workspace login options, name and
        /// password start empty, enforcement starts on, and the tag set starts empty.
        /// </summary>
        protected override void OnInitializeNew() {
            base.OnInitializeNew();

            BOStandardDataBuffer.InitializeNew(dataBuffer);

            dataBuffer.LoginType              = ParentWorkspace.SystemSettings.LoginOptions.GetDefaultLoginType();
            dataBuffer.PersonName             = string.Empty;
            dataBuffer.Password               = string.Empty;
            dataBuffer.EnablePasswordEnforcement = true;
            // The access tags start as the manager's empty set rather than null. As a result,
            // MasterDataEquals compares two sets, and PushContent's null guard writes the tags for
            // new users.
            dataBuffer.AllowedAccessTags      = this.AccessTagManager.EmptySet;
        }

        /// <summary>
        /// Copies a DTO into the buffer in groups that are each guarded by a flag. Master carries
        /// the profile fields, Master or Master2 carries the password fields, and Master1 carries
        /// the login statistics into the private fields. For example, a DTO flagged only Master1
        /// updates logins and lastLogin and changes nothing else beyond the standard content.
        /// </summary>
        protected override void UpdateContent(UserData source) {
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            if (source.dataFlags[CoreDataFlags.Master]) {
                // The DTO carries only the role id, which is resolved to a Role object through the
                // system entity manager.
                dataBuffer.Role                     = SystemEntityManager.Role.Resolve(source.RoleId);
                dataBuffer.PersonName               = (string)source.PersonName;
                dataBuffer.LoginType                = source.LoginType;
                dataBuffer.Email                    = source.Email;
                dataBuffer.AutoShutdownTimeout      = source.AutoShutdownTimeout;
                dataBuffer.EnablePasswordEnforcement= source.EnablePasswordEnforcement;
                // The DTO's tag data is turned into a tag set by the workspace, so the buffer
                // holds a set object rather than raw ids.
                dataBuffer.AllowedAccessTags        = this.GetWorkspace().GetAccessTagSet(source.AllowedAccessTags);
            }

            // The password fields also arrive under Master2 (named EnforceInfo in DataFlags), so
            // password data can be refreshed without the full master group.
            if (source.dataFlags[CoreDataFlags.Master]
            ||  source.dataFlags[CoreDataFlags.Master2]) {
                dataBuffer.Password                 = (string)source.Password;
                dataBuffer.PasswordType             = source.PasswordType;
                // The stored change date is converted to local time on load. PushContent converts
                // it back with ToUniversalTime, so the two conversions must stay paired.
                dataBuffer.LastChangePassword       = (TimeFrame?)source.LastChangePassword?.ToLocalTime();
            }

            if (source.dataFlags[CoreDataFlags.Master1]) {
                logins                              = source.Logins;
                lastLogin                           = (TimeFrame?)source.LastLogin;
            }
        }

        /// <summary>
        /// Writes the buffer back into a DTO, and only the Master group is written.
        /// LastChangePassword is written only for Regular logins, while logins and lastLogin are
        /// never written.
        /// </summary>
        protected override void PushContent(UserData target) {
            BOStandardDataBuffer.PushContent(dataBuffer, target);

            if (target.dataFlags[CoreDataFlags.Master]) {
                target.RoleId                       = dataBuffer.Role.Id;
                target.PersonName                   = (NText)dataBuffer.PersonName;
                target.LoginType                    = dataBuffer.LoginType;

                // Password, password type and change date are copied only for Regular logins. For
                // other login types, the target's password fields keep whatever values they
                // already had.
                if (dataBuffer.LoginType == LoginType.Regular) {
                    target.Password                 = (NText)dataBuffer.Password;
                    target.PasswordType             = dataBuffer.PasswordType;
                    // Converts the local change date to universal time, mirroring the ToLocalTime
                    // call in UpdateContent.
                    target.LastChangePassword       = dataBuffer.LastChangePassword?.Value.ToUniversalTime();
                }

                target.Email                        = dataBuffer.Email;
                target.AutoShutdownTimeout          = dataBuffer.AutoShutdownTimeout;
                target.EnablePasswordEnforcement    = dataBuffer.EnablePasswordEnforcement;

                // When the buffer has no tag set, the target's tag data is left as it was.
                if (dataBuffer.AllowedAccessTags != null) {
                    target.AllowedAccessTags.Data   = dataBuffer.AllowedAccessTags.GetData();
                }
            }
        }

        //////////////////////////////////////////////////////////// UpdateModificationFlags /
        #region UpdateModificationFlags

        private static bool MasterDataEquals(UserDataBuffer x, UserDataBuffer y) {
            // Compares two buffers field by field. Role and AllowedAccessTags use their types' ==
            // operator, and Password compares the stored encoded value. LastChangePassword is not
            // compared, so buffers that differ only in the change date count as equal.
            return BOStandardDataBuffer.Equals(x, y)
                && x.PersonName                     == y.PersonName
                && x.Role                           == y.Role
                && x.Password                       == y.Password
                && x.PasswordType                   == y.PasswordType
                && x.Email                          == y.Email
                && x.LoginType                      == y.LoginType
                && x.AutoShutdownTimeout            == y.AutoShutdownTimeout
                && x.EnablePasswordEnforcement      == y.EnablePasswordEnforcement
                && x.AllowedAccessTags              == y.AllowedAccessTags;
        }

        protected override void UpdateModificationFlags() {
            // Only the Master flag is set or cleared from this comparison. Master1 and Master2 are
            // never marked as modified here.
            editContext.SetModificationFlags(CoreDataFlags.Master, !User.MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        #endregion
        //////////////////////////////////////////////////////////// ~UpdateModificationFlags /

        protected override void OnEditCommited() {
            // After the base commit, a non-Regular login drops its password data: the password
            // becomes empty, the type becomes PlainText and the change date is cleared. This means
            // switching a user to Windows login discards the stored password.
            base.OnEditCommited();

            if (dataBuffer.LoginType != LoginType.Regular) {
                dataBuffer.Password         = string.Empty;
                dataBuffer.PasswordType     = PasswordType.PlainText;
                dataBuffer.LastChangePassword = null;
            }
        }

        protected override void EnsureCanEdit() {
            // While ChangePassword's edit client is current, the base edit checks are skipped, so
            // the user can change their own password through that path alone.
            if (this.IsChangingPassword()) return;

            base.EnsureCanEdit();
        }

        protected override void OnChanged() {
            // Base change handling is skipped for the same password-change edit. Other edits still
            // raise OnChanged normally.
            if (this.IsChangingPassword()) return;

            base.OnChanged();
        }

        protected override void OnDispose() {
            // The permission views are disposed before the base disposal. Each helper returns
            // early when its view was never created.
            this.DisposeLockedProposalPermissionInfo();
            this.DisposeProposalPermissionInfo();
            this.DisposeProjectPermissionInfo();

            base.OnDispose();
        }

        /// <summary>
        /// Returning true enables the custom recipient collection in
        /// OnBeginAddChangeNotificationRecipients.
        /// </summary>
        protected override bool SupportsCustomChangeNotificationRecipients() => true;

        /// <summary>
        /// Collects the objects that must be notified when this user changes. For the current user,
        /// these are each active default task permission info of every loaded proposal, and the
        /// folder permission infos of locked proposals' libraries and of the global library; each
        /// proposal also gets OnCurrentUserChanged. For any user, they include every loaded
        /// proposal permission info whose User is this one.
        /// </summary>
        internal override void OnBeginAddChangeNotificationRecipients() {
            base.OnBeginAddChangeNotificationRecipients();

            var referenceManager                    = ReferenceManager;

            if (this.IsCurrentUser()) {
                // The pattern match skips the whole loop when the proposal manager field is null
                // or is not a ProposalManager.
                if (SystemEntityManager.proposalManager is ProposalManager proposalManager) {
                    foreach (var proposal in proposalManager.GetItems()) {
                        var defaultTaskPermissionInfo = proposal.defaultTaskPermissionInfo;
                        // A missing default task permission info counts as inactive because of the
                        // ?? false.
                        if (defaultTaskPermissionInfo?.IsActive()??false)
                            referenceManager.AddChangeNotificationRecipient(defaultTaskPermissionInfo);
                        // Every proposal is told about the change, whether or not it had an active
                        // permission info.
                        proposal.OnCurrentUserChanged();
                        if (proposal.Locked)
                            AddCurrentUserChangeNotificationRecipients(referenceManager, proposal.Library);
                    }
                }

                // The global library is handled even when no proposal manager is available.
                AddCurrentUserChangeNotificationRecipients(referenceManager, ParentWorkspace.GlobalLibrary);
            }

            // Unlike the block above, this runs for every user, not only the current one.
            if (SystemEntityManager.proposalPermissionInfoManager is ProposalPermissionInfoManager proposalPermissionInfoManager) {
                foreach (var proposalPermissionInfo in proposalPermissionInfoManager.GetItems())
                    if (proposalPermissionInfo.User == this)
                        referenceManager.AddChangeNotificationRecipient(proposalPermissionInfo);
            }
        }

        /// <summary>
        /// Adds the permission info of each folder that has one. A null library, or a folders field
        /// that is not a FolderCollection, adds nothing.
        /// </summary>
        private static void AddCurrentUserChangeNotificationRecipients(BOReferenceManager referenceManager, Library library) {
            if (library == null) return;

            if (library.folders is FolderCollection folders) {
                foreach (var folder in folders.items) {
                    if (folder.permissionInfo != null)
                        referenceManager.AddChangeNotificationRecipient(folder.permissionInfo);
                }
            }
        }

        /// <summary>
        /// All users share one static rules array.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() => rules;

        //////////////////////////////////////////////////////////// Properties /
        #region Properties

        public LoginType LoginType {
            // Every public property reads and writes through its shared descriptor, so the
            // descriptor's validation, read-only and undefined rules apply to code as well as to
            // bindings.
            get => LoginTypeProperty.GetDescriptor().GetValue(this);
            set => LoginTypeProperty.GetDescriptor().SetValue(this, value);
        }

        public string LoginName {
            // LoginName maps to the buffer's Name field, while the Name property below maps to
            // PersonName. The two are easy to swap by mistake.
            get => LoginNameProperty.GetDescriptor().GetValue(this);
            set => LoginNameProperty.GetDescriptor().SetValue(this, value);
        }

        public string Name {
            get => NameProperty.GetDescriptor().GetValue(this);
            set => NameProperty.GetDescriptor().SetValue(this, value);
        }

        public string Description {
            get => DescriptionProperty.GetDescriptor().GetValue(this);
            set => DescriptionProperty.GetDescriptor().SetValue(this, value);
        }

        public Role Role {
            get => RoleProperty.GetDescriptor().GetValue(this);
            set => RoleProperty.GetDescriptor().SetValue(this, value);
        }

        public string Password {
            // The getter returns the descriptor's fixed mask, never the stored password. The
            // setter validates complexity and stores an encoded value.
            get => PasswordProperty.GetDescriptor().GetValue(this);
            set => PasswordProperty.GetDescriptor().SetValue(this, value);
        }

        public string Email {
            get => EmailProperty.GetDescriptor().GetValue(this);
            set => EmailProperty.GetDescriptor().SetValue(this, value);
        }

        public int? AutoShutdownTimeout {
            // Null means no value is set. Non-null values must lie in the descriptor's inclusive
            // range of 15 to 7200.
            get => AutoShutdownTimeoutProperty.GetDescriptor().GetNullableValue(this);
            set => AutoShutdownTimeoutProperty.GetDescriptor().SetNullableValue(this, value);
        }

        public bool EnforcePassword {
            // Backed by EnableChangePasswordEnforcementProperty, which makes it read-only for
            // non-Regular logins.
            get => EnableChangePasswordEnforcementProperty.GetDescriptor().GetValue(this);
            set => EnableChangePasswordEnforcementProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// This has no setter. The date changes only when Password is set, when content is loaded,
        /// or when OnEditCommited clears it.
        /// </summary>
        public TimeFrame? LastChangePasswordDate => LastChangePasswordProperty.GetDescriptor().GetNullableValue(this);

        /// <summary>
        /// Reads the private logins field, which is filled only by UpdateContent.
        /// </summary>
        public int Logins => LoginsProperty.GetDescriptor().GetValue(this);

        public TimeFrame? LastLogin => LastLoginProperty.GetDescriptor().GetNullableValue(this);

        #endregion
        //////////////////////////////////////////////////////////// ~Properties /

        //////////////////////////////////////////////////////////// Permissions /
        #region Permissions

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RolePermissionInfo PermissionInfo => this.Role?.PermissionInfo;

        /// <summary>
        /// Built on first read within the synchronization scope. Accessibility and a loadable state
        /// are checked only at that point. The view is opened only for the current user; for other
        /// users it is returned unopened. If Open throws, the view is disposed and the field reset,
        /// so the next read tries again.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProposalPermissionInfoUserView ProposalPermissionInfo {
            get {
                using (this.OpenSynchronizationScope()) {
                    if (proposalPermissionInfo == null) {
                        EnsureIsAccessible();
                        EnsureStateCondition(CanLoadContent());

                        proposalPermissionInfo = new ProposalPermissionInfoUserView(this);

                        if (this.IsCurrentUser()) {
                            try {
                                proposalPermissionInfo.Open();
                            } catch {
                                DisposeProposalPermissionInfo();
                                throw;
                            }
                        }
                    }

                    return proposalPermissionInfo;
                }
            }
        }

        /// <summary>
        /// Resetting the field to null lets a later read of ProposalPermissionInfo build a fresh
        /// view.
        /// </summary>
        private void DisposeProposalPermissionInfo() {
            if (proposalPermissionInfo == null) return;

            proposalPermissionInfo.Dispose();
            proposalPermissionInfo = null;
        }

        /// <summary>
        /// Follows the same lazy build, open-for-current-user and dispose-on-failure pattern as
        /// ProposalPermissionInfo, for the locked-proposal view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public LockedProposalPermissionInfoUserView LockedProposalPermissionInfo {
            get {
                using (this.OpenSynchronizationScope()) {
                    if (lockedProposalPermissionInfo == null) {
                        EnsureIsAccessible();
                        EnsureStateCondition(CanLoadContent());

                        lockedProposalPermissionInfo = new LockedProposalPermissionInfoUserView(this);

                        if (this.IsCurrentUser()) {
                            try {
                                lockedProposalPermissionInfo.Open();
                            } catch {
                                DisposeLockedProposalPermissionInfo();
                                throw;
                            }
                        }
                    }

                    return lockedProposalPermissionInfo;
                }
            }
        }

        /// <summary>
        /// Disposes the locked-proposal view and nulls the field so it can be rebuilt.
        /// </summary>
        private void DisposeLockedProposalPermissionInfo() {
            if (lockedProposalPermissionInfo == null) return;

            lockedProposalPermissionInfo.Dispose();
            lockedProposalPermissionInfo = null;
        }

        /// <summary>
        /// Follows the same lazy build and open pattern, for the project permission view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProjectPermissionInfoUserView ProjectPermissionInfo {
            get {
                using (this.OpenSynchronizationScope()) {
                    if (projectPermissionInfo == null) {
                        EnsureIsAccessible();
                        EnsureStateCondition(CanLoadContent());

                        projectPermissionInfo = new ProjectPermissionInfoUserView(this);

                        if (this.IsCurrentUser()) {
                            try {
                                projectPermissionInfo.Open();
                            } catch {
                                DisposeProjectPermissionInfo();
                                throw;
                            }
                        }
                    }

                    return projectPermissionInfo;
                }
            }
        }

        /// <summary>
        /// Disposes the project view and nulls the field so it can be rebuilt.
        /// </summary>
        private void DisposeProjectPermissionInfo() {
            if (projectPermissionInfo == null) return;

            projectPermissionInfo.Dispose();
            projectPermissionInfo = null;
        }

        #endregion
        //////////////////////////////////////////////////////////// ~Permissions /

        //////////////////////////////////////////////////////////// Password /
        #region Password

        public bool ValidatePassword(string password) {
            // Checks a candidate password for the current user only, treating null as empty.
            // Windows logins are checked by a server command using the buffer's Name (the login
            // name). All other login types are checked by SamePassword against the stored buffer
            // value.
            using (OpenAccessibleScope()) {
                // Throws NotSupportedException for any user that is not the current one.
                if (!this.IsCurrentUser()) throw new NotSupportedException();

                if (password == null) password = string.Empty;

                if (dataBuffer.LoginType == LoginType.Windows)
                    return (bool)DataManager.ExecuteServerCommand<BooleanValue>(new ServerCommand.ValidateWinUser(dataBuffer.Name, password));

                // Reached for every login type except Windows.
                return dataBuffer.SamePassword(password);
            }
        }

        /// <summary>
        /// Changes the current user's own password. It throws NotSupportedException for other users
        /// or for Windows logins. It returns false, without throwing, when the new password equals
        /// the current one or the current password does not match; it returns true once the edit
        /// commits.
        /// </summary>
        public bool ChangePassword(string currentPassword, string newPassword) {
            using (OpenAccessibleScope()) {
                if (!this.IsCurrentUser() || dataBuffer.LoginType == LoginType.Windows)
                    throw new NotSupportedException();

                if (currentPassword == null) currentPassword = string.Empty;
                if (newPassword == null) newPassword = string.Empty;

                // The raw strings are compared before the stored password is checked, so ("abc",
                // "abc") returns false even if "abc" is wrong.
                if (currentPassword == newPassword) return false;
                if (!dataBuffer.SamePassword(currentPassword)) return false;

                // Refuses to run inside an existing edit, because this method opens and closes its
                // own edit.
                EnsureStateCondition(!IsEditing());

                // The singleton client marks this edit as a password change, which
                // IsChangingPassword detects by reference.
                var context = ChangePasswordContext.Instance;

                BeginEdit(context);
                try {
                    // Setting Password runs PasswordProperty: the complexity check, encoding, the
                    // Rfc2898 type and today's date as the change date.
                    Password = newPassword;
                    EndEdit(context);
                    return true;
                } catch {
                    // Any failure in the setter or in EndEdit cancels the edit before the
                    // exception is rethrown.
                    CancelEdit(context);
                    throw;
                }
            }
        }

        /// <summary>
        /// True only while EditClient.Current is exactly the ChangePasswordContext singleton.
        /// </summary>
        private bool IsChangingPassword() => ReferenceEquals(EditClient.Current, ChangePasswordContext.Instance);

        /// <summary>
        /// Builds a message from the broken policy rules. Each rule's format string is filled with
        /// item.Count, entries are joined by ';' plus a new line, and a final '.' is added. For
        /// example, MinLength with Count 8 and MinUpper with Count 1 give the two filled formats on
        /// two lines ending in '.'. No items gives null, and an unknown rule throws
        /// InvalidOperationException.
        /// </summary>
        internal static string GetPasswordBrokenRulesText(IEnumerable<PasswordPolicyRule> items) {
            StringBuilder text = null;

            foreach (var item in items) {
                string format;
                switch (item.Rule) {
                    case PasswordPolicyRules.MinLength:  format = (string)BOPropertyExceptionMessage.PasswordRule_MinLength;  break;
                    case PasswordPolicyRules.MinUpper:   format = (string)BOPropertyExceptionMessage.PasswordRule_MinUpper;   break;
                    case PasswordPolicyRules.MinLower:   format = (string)BOPropertyExceptionMessage.PasswordRule_MinLower;   break;
                    case PasswordPolicyRules.MinNumber:  format = (string)BOPropertyExceptionMessage.PasswordRule_MinNumeric; break;
                    case PasswordPolicyRules.MinSpecial: format = (string)BOPropertyExceptionMessage.PasswordRule_MinSpecial; break;
                    default: throw new InvalidOperationException();
                }

                // The first entry creates the builder, and later entries add the separator before
                // their text.
                if (text == null)
                    text = new StringBuilder();
                else
                    text.Append(';').AppendLine();

                text.Append(string.Format(format, item.Count));
            }

            // Null signals that no rule was broken, which PasswordProperty.EnsureValidValue tests
            // for.
            if (text == null) return null;

            text.Append('.');
            return text.ToString();
        }

        #endregion
        //////////////////////////////////////////////////////////// ~Password /

        //////////////////////////////////////////////////////////// AccessTags /
        #region AccessTags

        public AccessTagSet AllowedAccessTags {
            // The public getter opens an accessible scope first, while AllowedAccessTagsInternal
            // reads the buffer directly.
            get {
                using (OpenAccessibleScope()) {
                    return AllowedAccessTagsInternal;
                }
            }
        }

        internal AccessTagSet AllowedAccessTagsInternal => dataBuffer.AllowedAccessTags;

        /// <summary>
        /// Replaces the tag set. The input is turned into a tag set by the access tag manager, and
        /// nothing happens when that is the same instance as the current set. Outside an edit, the
        /// method opens and commits its own edit. Inside an edit, it only raises OnChanged, leaving
        /// the commit to the caller.
        /// </summary>
        public void SetAllowedAccessTags(SetBuffer<AccessTag> accessTags) {
            using (OpenAccessibleScope()) {
                bool wasEditing = IsEditing();
                try {
                    var currentTags = dataBuffer.AllowedAccessTags;
                    var newTags     = this.AccessTagManager.GetTagSet(accessTags);

                    // The comparison is by reference, so a different set instance still goes
                    // through the edit.
                    if (ReferenceEquals(currentTags, newTags)) return;

                    if (!wasEditing) BeginEdit(null);

                    dataBuffer.AllowedAccessTags = newTags;

                    if (wasEditing)
                        OnChanged();
                    else
                        EndEdit(null);
                } catch {
                    // Only an edit this call opened is cancelled. The IsEditing check covers the
                    // case where BeginEdit itself threw.
                    if (!wasEditing && IsEditing()) CancelEdit(null);
                    throw;
                }
            }
        }

        #endregion
        //////////////////////////////////////////////////////////// ~AccessTags /

        //////////////////////////////////////////////////////////// Copy /
        #region Copy

        public void CopyTo(User target) {
            // Uses CopyOptions.Default.
            this.DoCopyTo<User, CopyOptions>(target, CopyOptions.Default);
        }

        public void CopyTo(User target, CopyOptions options) {
            this.DoCopyTo<User, CopyOptions>(target, options);
        }

        /// <summary>
        /// Copies only when options.Content is set. The exported data keeps the profile and
        /// password fields, but the password change date, login count and last login are cleared,
        /// so the target starts with no login history. The import passes CoreDataFlags.None.
        /// </summary>
        void ICopyProcessor<User, CopyOptions>.CopyTo(User target, CopyOptions options) {
            if (!options.Content) return;

            var data                = ExportContent();
            data.LastChangePassword = null;
            data.Logins             = 0;
            data.LastLogin          = null;

            target.ImportContent(data, CoreDataFlags.None);
        }

        #endregion
        //////////////////////////////////////////////////////////// ~Copy /

        private static readonly BOValidationRule[] rules = {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BORequiredPropertyRule(LoginNameProperty.GetDescriptor()),
            new UniqueLoginNameRule(LoginNameProperty.GetDescriptor()),
            new BORequiredPropertyRule(RoleProperty.GetDescriptor()),
            new UniqueNameRule()
        };

        /// <summary>
        /// Names for the flag groups used in UpdateContent: LogonInfo (Master1) carries logins and
        /// lastLogin, EnforceInfo (Master2) carries the password fields, and All combines both with
        /// Master.
        /// </summary>
        internal sealed class DataFlags : BusinessEntity.DataFlags {
            internal const CoreDataFlags LogonInfo   = CoreDataFlags.Master1;
            internal const CoreDataFlags EnforceInfo = CoreDataFlags.Master2;
            internal const CoreDataFlags All         = CoreDataFlags.Master | CoreDataFlags.Master1 | CoreDataFlags.Master2;

            /// <summary>
            /// A private constructor: the class only holds constants.
            /// </summary>
            private DataFlags() {}
        }

        /// <summary>
        /// Maps each User property id to its shared descriptor, and hands unknown ids to the base
        /// descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
                if (propertyId == (BOPropertyId)PropertyIds.LoginType)                       return LoginTypeProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.LoginName)                       return LoginNameProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Name)                            return NameProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Description)                     return DescriptionProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Role)                            return RoleProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Password)                        return PasswordProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Email)                           return EmailProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.AutoShutdownTimeout)             return AutoShutdownTimeoutProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.EnableChangePasswordEnforcement) return EnableChangePasswordEnforcementProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.LastChangePassword)              return LastChangePasswordProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.Logins)                          return LoginsProperty.GetDescriptor();
                if (propertyId == (BOPropertyId)PropertyIds.LastLogin)                       return LastLoginProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Reuses the base uniqueness check on the login name and reports it with a user-specific
        /// message.
        /// </summary>
        public sealed class UniqueLoginNameRule : BOUniqueNameRule {
            internal UniqueLoginNameRule(IBOPropertyDescriptor<string> nameProperty) : base(nameProperty) {}

            protected override string GetErrorMessage(BusinessObject component) => (string)BOExceptionMessage.UniquenessViolated_UserLoginName;
        }

        /// <summary>
        /// Requires the person name (Name, stored in PersonName) to be unique in the parent
        /// collection. Validation passes when FindNameInternal, given the name and this user,
        /// returns null.
        /// </summary>
        public sealed class UniqueNameRule : BOValidationRule {
            internal UniqueNameRule() {}

            /// <summary>
            /// The rule is re-run only when the Name property changes.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId) => propertyId.IsAnyOf((BOPropertyId)PropertyIds.Name);

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo) {
                var user = (User)component;

                if (user.parentCollection.FindNameInternal(user.Name, user) == null) return true;

                errorInfo.Message = (string)BOExceptionMessage.UniquenessViolated_UserName;
                // Marks the Name property as invalid and records the offending value.
                errorInfo.InvalidProperties.Add((BOPropertyId)PropertyIds.Name, (string)BOPropertyDescription.Id, user.Name, (ICoreObject)null, null);
                return false;
            }
        }

        //////////////////////////////////////////////////////////// Property descriptors /
        #region Property descriptors

        public sealed class LoginTypeProperty : BOEnumPropertyDescriptor<User, LoginType> {
            /// <summary>
            /// Each descriptor class keeps one shared instance, returned by GetDescriptor and used
            /// by both the properties and the Descriptor map.
            /// </summary>
            private static readonly LoginTypeProperty sharedDescriptor = new LoginTypeProperty();

            public static LoginTypeProperty GetDescriptor() => sharedDescriptor;

            private LoginTypeProperty() : base(PropertyIds.LoginType) {}

            /// <summary>
            /// Reads and writes the buffer's LoginType directly. Clearing the password for
            /// non-Regular types happens later, in OnEditCommited.
            /// </summary>
            protected override BOPropertyValue<LoginType> CoreGetValue(User component) => (BOPropertyValue<LoginType>)component.dataBuffer.LoginType;

            protected override void CoreSetValue(User component, BOPropertyValue<LoginType> value) {
                component.dataBuffer.LoginType = value.Value;
            }
        }

        public sealed class LoginNameProperty : BOPlainTextPropertyDescriptor<User> {
            private static readonly LoginNameProperty sharedDescriptor = new LoginNameProperty();

            public static LoginNameProperty GetDescriptor() => sharedDescriptor;

            private LoginNameProperty() : base(PropertyIds.LoginName) {}

            /// <summary>
            /// Bound to the buffer's Name field, which holds the login name.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(User component) => (BOPropertyValue<string>)component.dataBuffer.Name;

            protected override void CoreSetValue(User component, BOPropertyValue<string> value) {
                component.dataBuffer.Name = value.Value;
            }

            /// <summary>
            /// Uses the Id description text rather than a login-name-specific one.
            /// </summary>
            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) => (BOPropertyAttribute<string>)BOPropertyDescription.Id.Value;

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => (BOPropertyAttribute<bool>)true;
        }

        public sealed class NameProperty : BONamePropertyDescriptor<User> {
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            public static NameProperty GetDescriptor() => sharedDescriptor;

            private NameProperty() {}

            /// <summary>
            /// Bound to PersonName, the display name checked by UniqueNameRule.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(User component) => (BOPropertyValue<string>)component.dataBuffer.PersonName;

            protected override void CoreSetValue(User component, BOPropertyValue<string> value) {
                component.dataBuffer.PersonName = value.Value;
            }
        }

        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<User> {
            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            public static DescriptionProperty GetDescriptor() => sharedDescriptor;

            private DescriptionProperty() {}

            /// <summary>
            /// Maps to the buffer's Description field with no extra rules.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(User component) => (BOPropertyValue<string>)component.dataBuffer.Description;

            protected override void CoreSetValue(User component, BOPropertyValue<string> value) {
                component.dataBuffer.Description = value.Value;
            }
        }

        public sealed class RoleProperty : BOReferencePropertyDescriptor<User, Role> {
            private static readonly RoleProperty sharedDescriptor = new RoleProperty();

            public static RoleProperty GetDescriptor() => sharedDescriptor;

            private RoleProperty() : base(PropertyIds.Role) {}

            /// <summary>
            /// Required here as well as through the BORequiredPropertyRule in rules.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => (BOPropertyAttribute<bool>)true;

            protected override BOPropertyValue<Role> CoreGetValue(User component) => (BOPropertyValue<Role>)component.dataBuffer.Role;

            protected override void CoreSetValue(User component, BOPropertyValue<Role> value) {
                component.dataBuffer.Role = value.Value;
            }
        }

        public sealed class PasswordProperty : BOPlainTextPropertyDescriptor<User> {
            private static readonly PasswordProperty sharedDescriptor = new PasswordProperty();

            public static PasswordProperty GetDescriptor() => sharedDescriptor;

            private PasswordProperty() : base(PropertyIds.Password) {}

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) => (BOPropertyAttribute<string>)BOPropertyDescription.Password.Value;

            /// <summary>
            /// Together with the override below, this makes Password undefined for any user whose
            /// login type is not Regular.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic<bool>(false);

            protected override bool CoreIsUndefined(User component) => component.LoginType != LoginType.Regular;

            protected sealed override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => (BOPropertyAttribute<bool>)false;

            /// <summary>
            /// The value is limited to 30 characters.
            /// </summary>
            protected override int CoreGetMaxLength(IComponentContext context) => 30;

            /// <summary>
            /// Always returns this mask, so the stored password is never read back through the
            /// property.
            /// </summary>
            protected sealed override BOPropertyValue<string> CoreGetValue(User component) => (BOPropertyValue<string>)"********";

            public override TextTrimming Trimming => TextTrimming.None;

            /// <summary>
            /// Complexity is checked only for Regular logins when the workspace applies password
            /// complexity. The five minimums are passed in this order to
            /// PPPasswordPolicy.GetBrokenRules, and any broken rule raises a BOPropertyException
            /// carrying the built message.
            /// </summary>
            protected override void EnsureValidValue(User component, BOPropertyValue<string> value) {
                if (component.dataBuffer.LoginType == LoginType.Regular) {
                    var settings = component.ParentWorkspace.SystemSettings.DataBuffer;

                    if (settings.ApplyPasswordComplexity) {
                        int[] policy = {
                            settings.PasswordMinLength,
                            settings.PasswordMinUpper,
                            settings.PasswordMinLower,
                            settings.PasswordMinNumbers,
                            settings.PasswordMinSpecial
                        };

                        var brokenRulesText = User.GetPasswordBrokenRulesText(PPPasswordPolicy.GetBrokenRules(value.Value, policy));
                        if (brokenRulesText != null)
                            throw new BOPropertyException((IBOComponent)component, (IBOPropertyDescriptor)GetDescriptor(), brokenRulesText);
                    }
                }

                // Base validation runs afterwards for every login type, including the length
                // limit.
                base.EnsureValidValue(component, value);
            }

            protected override void CoreSetValue(User component, BOPropertyValue<string> value) {
                // Stores the encoded password, sets the type to Rfc2898, and records today's local
                // date as the change date.
                component.dataBuffer.Password           = PPPassword.Encode(value.Value);
                component.dataBuffer.PasswordType       = PasswordType.Rfc2898;
                component.dataBuffer.LastChangePassword = (TimeFrame)DateTime.Today;
            }
        }

        public sealed class EmailProperty : BOPlainTextPropertyDescriptor<User> {
            private static readonly EmailProperty sharedDescriptor = new EmailProperty();

            public static EmailProperty GetDescriptor() => sharedDescriptor;

            private EmailProperty() : base(PropertyIds.Email) {}

            /// <summary>
            /// Stores the email as given, with no format check here.
            /// </summary>
            protected override BOPropertyValue<string> CoreGetValue(User component) => (BOPropertyValue<string>)component.dataBuffer.Email;

            protected override void CoreSetValue(User component, BOPropertyValue<string> value) {
                component.dataBuffer.Email = value.Value;
            }
        }

        public sealed class AutoShutdownTimeoutProperty : BOIntegerPropertyDescriptor<User, int> {
            private static readonly AutoShutdownTimeoutProperty sharedDescriptor = new AutoShutdownTimeoutProperty();

            public static AutoShutdownTimeoutProperty GetDescriptor() => sharedDescriptor;

            private AutoShutdownTimeoutProperty() : base(PropertyIds.AutoShutdownTimeout) {}

            /// <summary>
            /// Inclusive range from 15 to 7200, so 10 or 7201 is rejected while 15 and 7200 are
            /// accepted.
            /// </summary>
            protected override ValueRange<int> CoreGetRange(IComponentContext context) =>
                BORangeBoundValueTypePropertyDescriptor<User, int>.Range(15, 7200, RangeBounds.Inclusive);

            /// <summary>
            /// Converts between the buffer's nullable int and the property value, so an empty value
            /// maps to null.
            /// </summary>
            protected override BOPropertyValue<int> CoreGetValue(User component) => BOPropertyValue.ToPropertyValue(component.dataBuffer.AutoShutdownTimeout);

            protected override void CoreSetValue(User component, BOPropertyValue<int> value) {
                component.dataBuffer.AutoShutdownTimeout = BOPropertyValue.ToNullable(value);
            }
        }

        public sealed class EnableChangePasswordEnforcementProperty : BOBooleanPropertyDescriptor<User> {
            private static readonly EnableChangePasswordEnforcementProperty sharedDescriptor = new EnableChangePasswordEnforcementProperty();

            public static EnableChangePasswordEnforcementProperty GetDescriptor() => sharedDescriptor;

            private EnableChangePasswordEnforcementProperty() : base(PropertyIds.EnableChangePasswordEnforcement) {}

            /// <summary>
            /// When the workspace disables change-password enforcement, the property is undefined
            /// for every user. Otherwise, the per-user override below decides.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
                if (!context.Workspace.SystemSettings.EnableChangePasswordEnforcement)
                    return (BOPropertyAttribute<bool>)true;

                return BOPropertyAttribute.Dynamic<bool>(false);
            }

            /// <summary>
            /// Undefined for non-Regular logins, matching the Password property.
            /// </summary>
            protected override bool CoreIsUndefined(User component) => component.LoginType != LoginType.Regular;

            /// <summary>
            /// Read-only when the buffer's login type is not Regular.
            /// </summary>
            protected override bool CoreIsReadOnly(User component) => component.dataBuffer.LoginType != LoginType.Regular;

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic<bool>(true);

            /// <summary>
            /// Reads the buffer flag directly, which UpdateContent loads under the Master flag.
            /// </summary>
            protected override BOPropertyValue<bool> CoreGetValue(User component) => (BOPropertyValue<bool>)component.dataBuffer.EnablePasswordEnforcement;

            protected override void CoreSetValue(User component, BOPropertyValue<bool> value) {
                component.dataBuffer.EnablePasswordEnforcement = value.Value;
            }
        }

        public sealed class LastChangePasswordProperty : BODatePropertyDescriptor<User> {
            private static readonly LastChangePasswordProperty sharedDescriptor = new LastChangePasswordProperty();

            public static LastChangePasswordProperty GetDescriptor() => sharedDescriptor;

            private LastChangePasswordProperty() : base(PropertyIds.LastChangePassword) {}

            /// <summary>
            /// Follows the same workspace-level rule as EnableChangePasswordEnforcementProperty:
            /// the property is undefined when enforcement is disabled.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
                if (!context.Workspace.SystemSettings.EnableChangePasswordEnforcement)
                    return (BOPropertyAttribute<bool>)true;

                return BOPropertyAttribute.Dynamic<bool>(false);
            }

            /// <summary>
            /// Undefined for non-Regular logins, whose change date is cleared in OnEditCommited.
            /// </summary>
            protected override bool CoreIsUndefined(User component) => component.LoginType != LoginType.Regular;

            /// <summary>
            /// Always read-only. The value is set only as a side effect of setting Password.
            /// </summary>
            protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => (BOPropertyAttribute<bool>)true;

            /// <summary>
            /// The date is shown at day granularity.
            /// </summary>
            protected override TimePeriod CoreGetPeriod(IComponentContext context) => new TimePeriod(TimeUnit.Day, null, null);

            /// <summary>
            /// The value is the local-time date converted in UpdateContent.
            /// </summary>
            protected override BOPropertyValue<TimeFrame> CoreGetValue(User component) => BOPropertyValue.ToPropertyValue(component.dataBuffer.LastChangePassword);
        }

        public sealed class LoginsProperty : BOIntegerPropertyDescriptor<User, int> {
            private static readonly LoginsProperty sharedDescriptor = new LoginsProperty();

            public static LoginsProperty GetDescriptor() => sharedDescriptor;

            private LoginsProperty() : base(PropertyIds.Logins) {}

            /// <summary>
            /// Read-only, because the count comes only from loaded Master1 content.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => (BOPropertyAttribute<bool>)true;

            /// <summary>
            /// Range from 0 with no upper bound.
            /// </summary>
            protected override ValueRange<int> CoreGetRange(IComponentContext context) =>
                BORangeBoundValueTypePropertyDescriptor<User, int>.Range(0, null, RangeBounds.Inclusive);

            /// <summary>
            /// Reads the private logins field rather than the buffer.
            /// </summary>
            protected override BOPropertyValue<int> CoreGetValue(User component) => (BOPropertyValue<int>)component.logins;
        }

        public sealed class LastLoginProperty : BODatePropertyDescriptor<User> {
            private static readonly LastLoginProperty sharedDescriptor = new LastLoginProperty();

            public static LastLoginProperty GetDescriptor() => sharedDescriptor;

            private LastLoginProperty() : base(PropertyIds.LastLogin) {}

            /// <summary>
            /// Always read-only. The value comes only from Master1 content.
            /// </summary>
            protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => (BOPropertyAttribute<bool>)true;

            protected override TimePeriod CoreGetPeriod(IComponentContext context) => new TimePeriod(TimeUnit.Day, null, null);

            /// <summary>
            /// Reads the private lastLogin field, which is null until Master1 content is loaded.
            /// </summary>
            protected override BOPropertyValue<TimeFrame> CoreGetValue(User component) => BOPropertyValue.ToPropertyValue(component.lastLogin);
        }

        #endregion
        //////////////////////////////////////////////////////////// ~Property descriptors /

        private sealed class ChangePasswordContext : EditClient {
            /// <summary>
            /// A single shared instance whose identity marks password edits. Its private
            /// constructor prevents other instances.
            /// </summary>
            public static readonly ChangePasswordContext Instance = new ChangePasswordContext();

            private ChangePasswordContext() {}
        }
    }
}
