/*
 * User aggregate that holds an account's state, validates it on construction and changes it only
 * through methods that return early when nothing changes. Renaming, role changes, creation and
 * deletion record domain events; email, password, login, enablement and external id changes record
 * none. Password and external id writes pass through strategy objects picked from the login type,
 * and these are swapped when the login type changes. The nested Factory builds new users or
 * rebuilds them from a UserSnapshot, and GetSnapshot flattens the state back into that snapshot.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.UserManagement;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents;
using StandardName = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.StandardName;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    /// <summary>
    /// Aggregate root for a user account; either a password or an external id is kept, chosen by
    /// the current login type.
    /// </summary>
    public sealed class User : AggregateRoot, ITaggableSource {
        private EmailAddress email;
        private StandardName name;
        private Password password;
        private DateTime? lastLogin;
        private int loginCount;
        private bool disabled;
        private UserLoginType loginType;
        private UserExternalId externalId;
        private IUserPasswordStrategy passwordStrategy;
        private IUserExternalIdStrategy externalIdStrategy;
        private EntityId securityRoleId;

        /// <summary>
        /// Every build path passes through here, so the null, range and login-pairing checks hold
        /// for new and reloaded users alike; the password and external id start unset and are
        /// filled in by the Factory.
        /// </summary>
        private User(
            EntityId id,
            EmailAddress email,
            StandardName name,
            EntityId securityRoleId,
            DateTime? lastLogin,
            int loginCount,
            bool disabled,
            UserLoginType loginType) : base(id) {

            if(email == null) { throw new ArgumentNullException(nameof(email)); }
            if(name == null) { throw new ArgumentNullException(nameof(name)); }
            if(securityRoleId == null) { throw new ArgumentNullException(nameof(securityRoleId)); }
            if(loginCount < 0) { throw new ArgumentOutOfRangeException(nameof(loginCount)); }
            // Last login and login count must agree, so a user who never logged in has a null date
            // and a zero count. For example, a snapshot with a date but count 0, or with no date
            // but count 2, throws here.
            if((lastLogin != null && loginCount == 0) || (lastLogin == null && loginCount > 0)) {
                throw new InvalidOperationException("Invalid Last Login or Login Count");
            }

            this.email = email;
            this.name = name;
            this.lastLogin = lastLogin;
            this.loginCount = loginCount;
            this.disabled = disabled;
            this.loginType = loginType;
            this.securityRoleId = securityRoleId;
            // Strategies are picked from the login type here and replaced when LoginType changes.
            this.passwordStrategy = GetUserPasswordStrategyFor(loginType);
            this.externalIdStrategy = GetUserExternalIdStrategyFor(loginType);
        }

        public EmailAddress Email { get { return this.email; } }

        /// <summary>
        /// Replaces the address without recording an event; an address equal by == leaves the user
        /// untouched.
        /// </summary>
        public void Update(EmailAddress email) {
            if(email == null) { throw new ArgumentNullException(nameof(email)); }
            if(this.email == email) { return; }

            this.email = email;
        }

        public StandardName Name { get { return this.name; } }

        /// <summary>
        /// A null name throws and an equal name returns with no event; otherwise the old name is
        /// kept so UserRenamed can carry both names.
        /// </summary>
        public void Rename(StandardName name) {
            if(name == null) { throw new ArgumentNullException(nameof(name)); }
            if(this.name == name) { return; }

            var previous = this.name;
            this.name = name;

            this.Record(new UserRenamed(this, previous));
        }

        public Password Password { get { return this.password; } }

        /// <summary>
        /// Null is not rejected; it goes to the current strategy, whose result becomes the stored
        /// password. Setting the same non-null password again is skipped, so the strategy runs only
        /// for a new value or for null.
        /// </summary>
        public void Update(Password password) {
            if(this.password == password && password != null) { return; }
            this.password = passwordStrategy.Process(password);
        }

        public DateTime? LastLogin { get { return this.lastLogin; } }

        /// <summary>
        /// Rejects an unset date and a disabled user, then sets the date and raises the count
        /// together, which keeps the constructor's pairing rule. For example, count 3 and a new
        /// time gives 4, while the same time again is ignored and the count stays 3.
        /// </summary>
        public void Update(DateTime lastLogin) {
            if(lastLogin == default(DateTime)) {  throw new ArgumentException(nameof(lastLogin)); }
            if(this.IsDisabled) { throw new UserDisabledException(this); }
            if(this.lastLogin == lastLogin) { return; }

            this.lastLogin = lastLogin;
            this.loginCount++;
        }

        public int LoginCount { get { return this.loginCount; } }

        public bool IsDisabled { get { return this.disabled; } }

        public void Disable() {
            if(this.disabled) { return; }
            this.disabled = true;
        }

        public void Enable() {
            if(!this.disabled) { return; }
            this.disabled = false;
        }

        public UserLoginType LoginType { get { return this.loginType; } }

        public void Update(UserLoginType loginType) {
            // The password and external id strategies follow the new login type.
            if(this.loginType == loginType) { return; }
            // Only the strategies change; the stored password and external id stay as they are
            // until the next Update call passes them through the new strategies.
            this.loginType = loginType;
            this.passwordStrategy = GetUserPasswordStrategyFor(loginType);
            this.externalIdStrategy = GetUserExternalIdStrategyFor(loginType);
        }

        public UserExternalId ExternalId { get { return this.externalId; } }

        /// <summary>
        /// As with the password, null reaches the strategy, and an equal non-null id is skipped.
        /// </summary>
        public void Update(UserExternalId externalId) {
            if(this.externalId == externalId && externalId != null) { return; }
            this.externalId = externalIdStrategy.Process(externalId);
        }

        public EntityId SecurityRoleId { get { return this.securityRoleId; } }

        /// <summary>
        /// Records UserSecurityRoleChanged only when the role id actually differs.
        /// </summary>
        public void Update(EntityId securityRoleId) {
            if(securityRoleId == null) { throw new ArgumentNullException(nameof(securityRoleId)); }
            if(this.securityRoleId == securityRoleId) { return; }
            this.securityRoleId = securityRoleId;

            this.Record(new UserSecurityRoleChanged(this));
        }

        /// <summary>
        /// The hash, salt and external id are null in the snapshot when the user has none;
        /// Factory.CreateFrom reads them back according to the login type.
        /// </summary>
        public UserSnapshot GetSnapshot() {
            return new UserSnapshot {
                Id = this.Id.Value,
                Email = this.email.Value,
                Name = this.name.Value,
                Password = this.password?.Hash,
                Salt = this.password?.Salt,
                LastLogin = this.lastLogin,
                LoginCount = this.loginCount,
                Disabled = this.disabled,
                LoginType = this.loginType,
                ExternalId = this.externalId?.Value,
                SecurityRoleId = this.securityRoleId.Value
            };
        }

        /// <summary>
        /// Runs the caller's onDelete callback first and records UserDeleted only after it returns,
        /// so an exception from the callback leaves no event; a null callback is skipped.
        /// </summary>
        public static void Delete(User user, Action<User> onDelete) {
            if(user == null) { throw new ArgumentNullException(nameof(user)); }
            if(onDelete != null) { onDelete(user); }
            user.Record(new UserDeleted(user));
        }

        /// <summary>
        /// Only PROPRICER gets the password strategy; every other login type gets the no-password
        /// one.
        /// </summary>
        public static IUserPasswordStrategy GetUserPasswordStrategyFor(UserLoginType loginType) {
            return loginType == UserLoginType.PROPRICER ? new UserWithPasswordStrategy() : (IUserPasswordStrategy)new UserWithNoPasswordStrategy();
        }

        /// <summary>
        /// Only Windows gets the external id strategy; any other type, PROPRICER included, gets the
        /// no-external-id one.
        /// </summary>
        private static IUserExternalIdStrategy GetUserExternalIdStrategyFor(UserLoginType loginType) {
            return loginType == UserLoginType.Windows ? new UserWithExternalIdStrategy() : (IUserExternalIdStrategy)new UserWithNoExternalIdStrategy();
        }

        /// <summary>
        /// Explicit interface member that exposes the aggregate's id to tagging code.
        /// </summary>
        EntityId ITaggableSource.Id { get { return base.Id; } }

        public static class Factory {
            /// <summary>
            /// Starts with no login history, which passes the constructor's pairing check, and
            /// fixes the login type before the password is set.
            /// </summary>
            public static User Create(EntityId id, EmailAddress email, StandardName name, Password password, EntityId securityRoleId, bool disabled) {
                var user = new User(id, email, name, securityRoleId, null, 0, disabled, UserLoginType.PROPRICER);
                // The password goes through the database strategy chosen for the PROPRICER login
                // type.
                user.Update(password);
                // UserCreated is recorded only after the password has gone through its strategy.
                user.Record(new UserCreated(user));
                return user;
            }

            /// <summary>
            /// Follows the same sequence as Create but with the Windows login type, so the id goes
            /// through the external id strategy.
            /// </summary>
            public static User CreateExternal(EntityId id, EmailAddress email, StandardName name, UserExternalId externalId, EntityId securityRoleId, bool disabled) {
                var user = new User(id, email, name, securityRoleId, null, 0, disabled, UserLoginType.Windows);
                user.Update(externalId);
                user.Record(new UserCreated(user));
                return user;
            }

            /// <summary>
            /// Rebuilds a stored user without recording UserCreated. The email string passes
            /// through EmailAddress's implicit conversion, so a stored address that fails
            /// validation throws here.
            /// </summary>
            public static User CreateFrom(UserSnapshot snapshot) {
                if(snapshot == null) { throw new ArgumentNullException(nameof(snapshot)); }

                var user = new User(snapshot.Id, snapshot.Email, snapshot.Name, snapshot.SecurityRoleId, snapshot.LastLogin, snapshot.LoginCount, snapshot.Disabled, snapshot.LoginType);

                // Credentials are written straight to the fields, bypassing the strategies. A
                // PROPRICER snapshot must carry a hash and a salt because Load rejects null, a
                // Windows snapshot's id string is validated by UserExternalId's conversion, and
                // other login types load neither.
                if(user.LoginType == UserLoginType.PROPRICER) {
                    user.password = Domain.UserManagement.Model.Password.Load(snapshot.Password, snapshot.Salt);
                } else if(user.LoginType == UserLoginType.Windows) {
                    user.externalId = snapshot.ExternalId;
                }

                return user;
            }
        }
    }
}
