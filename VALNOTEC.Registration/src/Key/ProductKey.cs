/*
 * Base for a product key that converts between a ProductInformation instance and a formatted key
 * string. Generate runs four abstract steps in a fixed chain (base key, position-dependent step,
 * signing, formatting) and stores the result. ReadKey undoes the steps in reverse after a checksum
 * check and keeps the input string. Subclasses supply every step and can use the hex helpers to
 * pack numbers.
 */
using System;
using System.Diagnostics;

namespace VALNOTEC.Registration.Key
{
    [DebuggerDisplay("Key = {ToString()}")]
    public abstract class ProductKey<PInfo> : IEquatable<ProductKey<PInfo>>
        where PInfo : ProductInformation
    {
        private PInfo pInfo;

        public ProductKey()
        {
            // Activator needs the concrete PInfo type to have a public parameterless constructor;
            // Generate later replaces this instance.
            pInfo = (PInfo)Activator.CreateInstance(typeof(PInfo));
        }

        public PInfo Information
        {
            get { return pInfo; }
        }

        public override string ToString()
        {
            return this.Key;
        }

        private string Key
        {
            get;
            set;
        }

        public abstract string GenerateBaseKey();

        public abstract string GeneratePositionDependantKey(string key);

        public abstract string GenerateSignedKey(string key);

        public abstract string SetKeyFormat(string key);


        public abstract void RevertBaseKeyBackToInformation(string key);

        public abstract string RevertPositionDependantKey(string key);

        public abstract string RemoveKeyFormat(string key);

        public abstract int CalculateCheckSum(string key);

        public abstract int GetCheckSumFromKey(string key);

        internal void Generate(PInfo information)
        {
            pInfo = information;
            // Each step takes the previous step's output, so the Remove and Revert methods must
            // undo them in the opposite order.
            Key = SetKeyFormat(GenerateSignedKey(GeneratePositionDependantKey(GenerateBaseKey())));
        }

        internal void ReadKey(string key)
        {
            string skey = RemoveKeyFormat(key);

            int sum = CalculateCheckSum(skey);
            int keySum = GetCheckSumFromKey(skey);

            // A stored checksum outside 1 to 99 is rejected before the comparison, so a
            // CalculateCheckSum result of 0 or above 99 can never match.
            if (keySum <= 0 || keySum > 99)
            {
                throw new ProductKeyException("Redundancy check failed.");
            }

            if (sum != keySum)
            {
                throw new ProductKeyException("Invalid product key, verification failed.");
            }

            RevertBaseKeyBackToInformation(RevertPositionDependantKey(skey));

            // The formatted input is kept, so ToString returns the key exactly as it was read.
            Key = key;
        }

        public int FromHex(string hexValue)
        {
            int value = Int32.MinValue;

            try
            {
                value = Convert.ToInt32(hexValue, 16);
            }
            catch (Exception ex)
            {
                // Any conversion failure, such as non-hex characters or more than 32 bits, becomes
                // a ProductKeyException with the original as inner exception.
                throw new ProductKeyException(string.Format("Invalid value: {0}", hexValue), ex);
            }

            return value;
        }

        public string FromDec(int decValue, int lenght)
        {
            // Gives uppercase hex padded on the left with zeros, e.g. FromDec(255, 4) gives 00FF;
            // longer values are not cut, and negative numbers give their 8-digit two's-complement
            // form.
            string hexValue = string.Format("{0:X}", decValue);

            while (hexValue.Length < lenght)
            {
                hexValue = "0" + hexValue;
            }

            return hexValue;
        }

        public string FromDec(string decValue, int lenght)
        {
            return this.FromDec(int.Parse(decValue), lenght);
        }

        public bool Equals(ProductKey<PInfo> other)
        {
            if (other == null)
            {
                return false;
            }
            // Equality compares the key strings, not the information fields.
            return (this.Key.CompareTo(other.Key) == 0);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ProductKey<PInfo>))
            {
                return false;
            }

            return Equals(obj as ProductKey<PInfo>);
        }
    }
}
