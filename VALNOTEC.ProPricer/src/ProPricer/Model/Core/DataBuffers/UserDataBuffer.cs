/*
 * Holds a user account: login type, person name, password and its type, email, timeout and
 * password enforcement settings, the last password change, allowed access tags and a role. The
 * role is assigned through SetReferenceField. SamePassword picks a comparison based on
 * PasswordType, and the owner title shown for the buffer is the person name.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.ServiceModel.Security;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class UserDataBuffer : BOStandardDataBuffer
    {
        #region fields

        Role role;
        internal LoginType LoginType;
        internal string PersonName;
        internal string Password;
        internal PasswordType PasswordType;
        internal string Email;

        /// <summary>
        /// Nullable, so the timeout can be left unset.
        /// </summary>
        internal int? AutoShutdownTimeout;
        internal bool EnablePasswordEnforcement;
        internal TimeFrame? LastChangePassword;
        internal AccessTagSet AllowedAccessTags;

        internal Role Role
        {
            get { return role; }
            set { SetReferenceField(ref role, value); }
        }

        #endregion

        #region property access methods

        /// <summary>
        /// A plain-text password is compared with string equality, so two nulls match. Any other
        /// password type is compared through PPPassword.Equals with the stored value.
        /// </summary>
        internal bool SamePassword(string password)
        {
            if (PasswordType == PasswordType.PlainText)
                return password == Password;
            else
                return PPPassword.Equals(password, Password);
        }

        #endregion

        #region data buffer implementation

        /// <summary>
        /// The person's name, not a login id, is used as the owner title.
        /// </summary>
        internal override string OwnerTitle
        {
            get { return PersonName; }
        }

        #endregion

        #region constructor

        UserDataBuffer() {}

        #endregion
    }
}
