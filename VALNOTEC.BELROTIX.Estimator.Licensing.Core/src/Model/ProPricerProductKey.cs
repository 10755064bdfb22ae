using System;
using System.Text;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// This is how we can represent a ProPricerProductKey as an object.
    /// This class includes behavior specific to ProPricerProductKeys
    /// and handles behavior common to all ProPricerProductKeys.
    /// </summary>
    public sealed class ProPricerProductKey
    {
        /// <summary>
        /// values used to constuct an expiration date
        /// </summary>
        private const string YearValue = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string MonthValue = "ABCDEFGHIJKL";
        private const string DayValue = "123456789ABCDEFGHIJKLMNOPQRSTUV";
        private const int BaseYear = 2010;

        /// <summary>
        /// First index of the values to use to calculate the checksum.
        /// </summary>
        private const int FirstChkDigit = 10;

        /// <summary>
        /// Second index of the values to use to calculate the checksum.
        /// </summary>
        private const int SecondChkDigit = 18;

        /// <summary>
        /// Represents our product key information.
        /// </summary>
        private ProPricerProductInformation information;

        /// <summary>
        /// The positions are the hardcoded positions where each character from the product key goes.
        /// </summary>
        private int[] Positions = new int[]  
         {
                8, 4, 24, 1, 9, 0, 14, 23, 11, 16, 20, 15, 2, 18, 3, 25, 10, 19, 21, 17, 7, 5, 12, 26, 27, 13, 6, 22
         };

        /// <summary>
        /// Represent the key if this object with a .ToString() method like function.
        /// This is private so the object can not be created by calling new directly,
        /// we need to call the Factory to create a ProPricerproductKey instance.
        /// </summary>
        /// <param name="key">The Pro pricer product key.</param>
        private ProPricerProductKey(string key)
        {
            this.information = new ProPricerProductInformation();
            this.ReadKey(key);
        }

        /// <summary>
        /// Gets key information, use this property to get the information out of the product key.
        /// </summary>
        public ProPricerProductInformation Info
        {
            get
            {
                return this.information;
            }
        }

        /// <summary>
        /// Gets product key.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Reads key applies het checksum and Revert the product key to its base to obtain the product key information.
        /// </summary>
        /// <param name="key">Key value.</param>
        internal void ReadKey(string key)
        {
            // Safety checks on input data.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // clean the key validate the data and checksum, revert the key to its base and go over the key information.
            string cleanKey = this.RemoveKeyFormat(key);

            // Will throw if invalid data.
            var valueCalculatedCheckSum = this.CalculateCheckSum(cleanKey);

            // Will throw if invalid data.
            var valueCheckSum = this.GetCheckSumFromKey(cleanKey);

            if (valueCheckSum <= 0 || valueCheckSum > 99)
            {
                throw new RedundancyProductKeyException();
            }

            if (valueCalculatedCheckSum != valueCheckSum)
            {
                throw new InvalidProductKeyException();
            }

            // The RevertPositionDependantKey puts key back to its original string format.
            // The RevertBaseKeyBackToInformation get that key an populates the information values.
            this.RevertBaseKeyBackToInformation(RevertPositionDependantKey(cleanKey));

            this.Key = key;
        }

        /// <summary>
        /// This will calculate a checksum from a clean cleaned key
        /// This method will neither fail or throw. Will return what ever value comes. We will confirm we got the
        /// value we need on the caller.
        /// </summary>
        /// <param name="key">Product key value to calculate.</param>
        /// <returns>The checksum value.</returns>
        private int CalculateCheckSum(string key)
        {
            return RegistrationUtils.CalculateBaseCheckSum(key, new[] { FirstChkDigit, SecondChkDigit }, true);
        }

        /// <summary>
        /// This method will obtain the already calculated checksum number from the key.
        /// To do this will parse the first and second digits of the already calculated
        /// checksum located withing the same key.
        /// </summary>
        /// <param name="key">the clean Key string.</param>
        /// <returns>This will return a number, needs to be higher than zero.</returns>
        private int GetCheckSumFromKey(string key)
        {
            var checkSum = -1;
            int.TryParse(key[FirstChkDigit].ToString() + key[SecondChkDigit], out checkSum);
            return checkSum;
        }

        /// <summary>
        /// This will remove the format dashes from the key.
        /// </summary>
        /// <param name="key">The original key.</param>
        /// <returns>The clean Key.</returns>
        private string RemoveKeyFormat(string key)
        {
            return new StringBuilder(key).Replace("-", string.Empty).ToString();
        }

        /// <summary>
        /// This method will place the values in the key in their appropriate property based on their string position.
        /// </summary>
        /// <param name="key">The clean original key.</param>
        public void RevertBaseKeyBackToInformation(string key)
        {
            try
            {
                // this will parse a the first 8 Hexadecimal present a License ID.
                var licenseIdHex = key.Substring(0, 8);
                this.information.LicenseId = this.FromHex(licenseIdHex);

                this.information.Password = key.Substring(8, 6);
                this.information.SetEditionByEncryptionValue(this.FromHex(key.Substring(14, 2)));
                this.information.LicenseType = (KeyLicenseType)int.Parse(key.Substring(16, 1));
                this.information.LicensesCount = this.FromHex(key.Substring(17, 3));
                this.information.Type = (KeyType)this.FromHex(key.Substring(22, 1));
                this.information.ExpirationType = (KeyExpirationType)this.FromHex(key.Substring(23, 1));

                if (this.information.ExpirationType == KeyExpirationType.ExpirationDate)
                {
                    var year = YearValue.IndexOf(key.Substring(24, 1)) + BaseYear;
                    var month = MonthValue.IndexOf(key.Substring(25, 1)) + 1;
                    var day = DayValue.IndexOf(key.Substring(26, 1)) + 1;
                    this.information.ExpirationDate = new DateTime(year, month, day);
                }
                else if (this.information.ExpirationType != KeyExpirationType.None)
                {
                    this.information.ExpirationCount = this.FromHex(key.Substring(24, 3));
                }
            }
            catch (Exception e)
            {
                throw new ProductKeyException(RegistrationStrings.ProductKey_Invalid, e);
            }
        }

        /// <summary>
        /// This method will place the key back to its original string format.
        /// </summary>
        /// <param name="key">The clean original key.</param>
        /// <returns>The reversed position dependant key.</returns>
        private string RevertPositionDependantKey(string key)
        {
            StringBuilder stringResult = new StringBuilder();
            char[] keyValues = new char[key.Length];

            for (int i = 0; i < keyValues.Length; i++)
            {
                keyValues[this.Positions[i]] = key[i];
            }

            for (int z = 0; z < keyValues.Length; z++)
            {
                stringResult.Append(keyValues[z].ToString());
            }

            return stringResult.ToString();
        }

        /// <summary>
        /// Returns the integer value for a hexadecimal string.
        /// </summary>
        /// <param name="hexValue">An hexadecimal string.</param>
        /// <returns>An integer value.</returns>
        public int FromHex(string hexValue)
        {
            int value = int.MinValue;

            try
            {
                value = Convert.ToInt32(hexValue, 16);
            }
            catch (Exception e)
            {
                throw new ProductKeyException(
                    string.Format(RegistrationStrings.ProductKeyHex_Invalid, hexValue),
                    e);
            }

            return value;
        }

        /// <summary>
        /// Factory to creates a Product Key object.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Creates a ProPricer ProductKey object.
            /// </summary>
            /// <param name="key">The Product Key.</param>
            /// <returns>The ProductKey object.</returns>
            public static ProPricerProductKey Create(string key)
            {
                return new ProPricerProductKey(key);  
            }  
        }
    }
}
