using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// This class represents the object model of the information that exists
    /// in a ProPricerProductKey.
    /// </summary>
    public sealed class ProPricerProductInformation
    {
        /// <summary>
        /// Represents the max lenght of the internal license Id.
        /// </summary>
        internal readonly int LicenseIdMaxLenght = 8;

        /// <summary>
        /// Represents the max lenght of the password value.
        /// </summary>
        internal readonly int PasswordMaxLenght = 6;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProPricerProductInformation"/> class.
        /// </summary>
        public ProPricerProductInformation()
        {
        }

        /// <summary>
        /// Gets or sets the Key via KeyEditionType enumeration.
        /// </summary>
        public KeyEditionType Edition { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationCount for this key.
        /// </summary>
        public int ExpirationCount { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationDate.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets or sets the ExpirationType.
        /// </summary>
        public KeyExpirationType ExpirationType { get; set; }

        /// <summary>
        /// Gets or sets the number of licenses available.
        /// </summary>
        public int LicensesCount { get; set; }

        /// <summary>
        /// Gets or sets the license identifier care full with this value.
        /// </summary>
        public int LicenseId { get; set; }

        /// <summary>
        /// Gets or sets the license type.
        /// </summary>
        public KeyLicenseType LicenseType { get; set; }

        /// <summary>
        /// Gets or sets the password value.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the Type for the key.
        /// </summary>
        public KeyType Type { get; set; }

        /// <summary>
        /// Gets the license type as an string.
        /// </summary>
        /// <returns>license type value.</returns>
        public string GetLicenseType()
        {
            if (this.LicenseType == KeyLicenseType.Concurrent)
            {
                return "Concurrent";
            }
            else if (this.LicenseType == KeyLicenseType.PrevFormatConcurrent)
            {
                return "Concurrent (Prev)";
            }
            else if (this.LicenseType == KeyLicenseType.Single)
            {
                return "Single";
            }
            else if (this.LicenseType == KeyLicenseType.PrevFormatSingle)
            {
                return "Single (Prev)";
            }
            else
            {
                return "Invalid";
            }
        }

        /// <summary>
        /// Gets the configured version edition value.
        /// </summary>
        /// <returns>encrypted version value.</returns>
        internal int GetEditionEncryptionValue()
        {
            return this.Edition.GetEncryptionValue();
        }

        /// <summary>
        /// Sets the Edition by an encryption value.
        /// </summary>
        /// <param name="value">encrypted value.</param>
        internal void SetEditionByEncryptionValue(int value)
        {
            this.Edition = GetEditionByEncryptionValue(value);
        }

        /// <summary>
        /// Gets the supported KeyEditionType by an encryption value.
        /// </summary>
        /// <param name="value">encrypted value.</param>
        /// <returns>KeyEditionType.</returns>
        internal static KeyEditionType GetEditionByEncryptionValue(int value)
        {
            foreach (KeyEditionType edition in Enum.GetValues(typeof(KeyEditionType)))
            {
                if (edition.GetEncryptionValue() == value)
                {
                    return edition;
                }
            }

            return KeyEditionType.Invalid;
        }

        /// <summary>
        /// Gets the Key edition code.
        /// </summary>
        /// <returns>value of edition code.</returns>
        internal string GetEditionCode()
        {
            return this.Edition.GetCode();
        }

        /// <summary>
        /// Sets the edition by an code value.
        /// </summary>
        /// <param name="value">Edition code value.</param>
        internal void SetEditionByCode(string value)
        {
            this.Edition = GetEditionByCode(value);
        }

        /// <summary>
        /// Gets the KeyEditionType by a code value.
        /// </summary>
        /// <param name="value">Edition code value.</param>
        /// <returns>KeyEditionType.</returns>
        internal static KeyEditionType GetEditionByCode(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return KeyEditionType.Invalid;
            }

            foreach (KeyEditionType edition in Enum.GetValues(typeof(KeyEditionType)))
            {
                if (edition.GetCode() == value)
                {
                    return edition;
                }
            }

            return KeyEditionType.Invalid;
        }

        /// <summary>
        /// Gets the edition name.
        /// </summary>
        /// <returns>name of edition.</returns>
        internal string GetEditionName()
        {
            return this.Edition.GetName();
        }

        /// <summary>
        /// Sets the edition by the name value.
        /// </summary>
        /// <param name="name">edition name value.</param>
        internal void SetEditionByName(string name)
        {
            this.Edition = GetEditionByName(name);
        }

        /// <summary>
        /// Gets the KeyEditionType by a name.
        /// </summary>
        /// <param name="name">value of the name.</param>
        /// <returns>KeyEditionType value.</returns>
        internal static KeyEditionType GetEditionByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return KeyEditionType.Invalid;
            }

            foreach (KeyEditionType edition in Enum.GetValues(typeof(KeyEditionType)))
            {
                if (name.Equals(edition.GetName()))
                {
                    return edition;
                }
            }

            return KeyEditionType.Invalid;
        }
    }
}
