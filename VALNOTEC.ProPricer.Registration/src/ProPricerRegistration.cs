/*
 * Exposes product-key and registration checks to COM callers through a class whose methods store
 * their outcome in properties instead of returning it. Each COM method catches exceptions and
 * turns them into HasError and ErrorMessage. It also defines the information carried inside a
 * ProPricer product key: the license ID, the password and the edition. Editions are mapped to and
 * from their encryption value, code and name by scanning the KeyEditionType enum.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32;

using com.softwarekey.Client;
using com.softwarekey.Client.Compatibility.ProtectionPLUS4;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.WebService;

using VALNOTEC.Registration.Key;
using VALNOTEC.ProPricer.Registration.Configuration;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration
{
    #region User Attribute

    /// <summary>
    /// Attaches a single edition code string to any kind of target.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.All, AllowMultiple = false)]
    public sealed class EditionCodeAttribute : global::System.Attribute
    {
        // This is a positional argument.
        public EditionCodeAttribute(string code)
        {
            this.EditionCode = code;
        }

        public string EditionCode { get; private set; }
    }

    #endregion

    #region COM Interface

    /// <summary>
    /// The fixed GUID and ComVisible let COM clients create this class; they read results from the
    /// properties after each call. HasError and ErrorMessage are set on failure and are never
    /// cleared by these methods.
    /// </summary>
    [Guid("e7af30d5-e05b-4262-b419-d81d701b0639")]
    [ComVisible(true)]
    public class ISProPricerRegistration
    {
        public ISProPricerRegistration()
        {
        }

        /// <summary>
        /// The int parameter is not used. IsRegistered is reset first so that a failure leaves it
        /// false, while IsActivated and PreviousKey keep their earlier values when their lines are
        /// not reached.
        /// </summary>
        public void CheckRegistration(int dummy)
        {
            IsRegistered = false;
            try
            {
                ProPricerRegistrationData data = ProPricerRegistrationData.GetRegistrationData();
                IsRegistered = data.IsRegistered;
                IsActivated = ProPricerActivation.IsProductActivated;

                ProPricerLicenseTransfer version = new ProPricerLicenseTransfer();

                // The assignment sits inside the condition: the flag is stored, and PreviousKey is
                // read only when a previous version exists.
                if (HasPreviousRegistration = version.HasPreviousVersion)
                {
                    PreviousKey = version.PreviousKey;
                }
            }
            catch (Exception ex)
            {
                HasError     = true;
                ErrorMessage = ex.Message;
            }
        }

        public void Validate(string strkey)
        {
            // Strips CR, LF and spaces so a key pasted across lines still parses; for example,
            // "AB12 CD34\r\nEF56" becomes "AB12CD34EF56". A null input throws here, outside the
            // try, so it is not reported through HasError.
            string Key = strkey.Replace("\r", null).Replace("\n", null).Replace(" ", null);

            IsValid = false;
            try
            {
                ProPricerProductKey key = ProductKeyBuilder<ProPricerProductKey, ProPricerInformation>.Read(Key);

                ProductKeyStatus status = new ProPricerKeyValidation().Validate(key);
                // Only ProductKeyStatus.Valid counts; any other status leaves IsValid false
                // without setting HasError.
                IsValid = status == ProductKeyStatus.Valid;
            }
            catch (Exception ex)
            {
                HasError = true;
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Failures are reported only through HasError and ErrorMessage; there is no success flag.
        /// </summary>
        public void TransferPreviousRegistration(int dummy)
        {
            ProPricerLicenseTransfer version = new ProPricerLicenseTransfer();

            try
            {
                version.TransferLicense();
            }
            catch (Exception ex)
            {
                HasError     = true;
                ErrorMessage = ex.Message;
            }
        }

        #region Properties

        public bool   IsValid { get; private set; }
        public bool   IsRegistered { get; private set; }
        public bool   IsActivated { get; private set; }
        public bool   HasPreviousRegistration { get; private set; }
        public string PreviousKey { get; private set; }
        public bool   HasError { get; private set; }
        public string ErrorMessage { get; private set; }

        #endregion
    }

    #endregion

    #region ProPricer Information Object

    /// <summary>
    /// The object containing the product key's information.
    /// </summary>
    internal sealed class ProPricerInformation : ProductInformation
    {
        /// <summary>
        /// The maximum lenght of the license ID.
        /// </summary>
        public readonly int LicenseIdMaxLenght = 8;
        /// <summary>
        /// The maximum lenght of the password.
        /// </summary>
        public readonly int PasswordMaxLenght = 6;

        /// <summary>
        /// Gets or sets the ID of the license to activate.
        /// </summary>
        internal int LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the password of the license to activate.
        /// </summary>
        internal string Password { get; set; }

        internal KeyEditionType Edition { get; set; }

        internal int GetEditionEncryptionValue()
        {
            return Edition.GetEncryptionValue();
        }

        internal void SetEditionByEncryptionValue(int value)
        {
            Edition = GetEditionByEncryptionValue(value);
        }

        /// <summary>
        /// Returns the first match in Enum.GetValues order, which is ascending by underlying value,
        /// or Invalid when nothing matches.
        /// </summary>
        internal static KeyEditionType GetEditionByEncryptionValue(int value)
        {
            foreach (var type in System.Enum.GetValues(typeof(KeyEditionType)))
            {
                if (((KeyEditionType)type).GetEncryptionValue() == value)
                    return (KeyEditionType)type;
            }

            return KeyEditionType.Invalid;
        }

        internal string GetEditionCode()
        {
            return Edition.GetCode();
        }

        internal void SetEditionByCode(string value)
        {
            Edition = GetEditionByCode(value);
        }

        /// <summary>
        /// Blank input returns Invalid at once; the string comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        internal static KeyEditionType GetEditionByCode(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return KeyEditionType.Invalid;

            foreach (var type in System.Enum.GetValues(typeof(KeyEditionType)))
            {
                if (((KeyEditionType)type).GetCode() == value)
                    return (KeyEditionType)type;
            }

            return KeyEditionType.Invalid;
        }

        internal string GetEditionName()
        {
            return Edition.GetName();
        }

        internal void SetEditionByName(string name)
        {
            Edition = GetEditionByName(name);
        }

        /// <summary>
        /// name.Equals is ordinal and case-sensitive, so a name that differs only in case returns
        /// Invalid.
        /// </summary>
        internal static KeyEditionType GetEditionByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return KeyEditionType.Invalid;

            foreach (var type in System.Enum.GetValues(typeof(KeyEditionType)))
            {
                if (name.Equals(((KeyEditionType)type).GetName()))
                    return (KeyEditionType)type;
            }

            return KeyEditionType.Invalid;
        }
    }

    #endregion

}
