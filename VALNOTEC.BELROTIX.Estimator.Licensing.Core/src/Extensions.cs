using System;
using System.Xml;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core
{
    /// <summary>
    /// Extension helpers that read edition attributes, classify product keys and convert between
    /// enum values and names.
    /// </summary>
    static class Extensions
    {
        /// <summary>
        /// Returns the attribute value of an element.
        /// </summary>
        /// <param name="node">The element.</param>
        /// <param name="name">Attribute name.</param>
        /// <returns>The attribute value.</returns>
        internal static string GetAttribute(this XmlNode node, string name)
        {
            // A missing attribute yields null rather than throwing, so callers must handle null.
            if (node.Attributes[name] == null)
            {
                return null;
            }
            else
            {
                return node.Attributes[name].Value;
            }
        }

        /// <summary>
        /// Returns the key edition code of an enumerator instance.
        /// </summary>
        /// <param name="edition">Enumeration instance.</param>
        /// <returns>Edition code.</returns>
        internal static string GetCode(this KeyEditionType edition)
        {
            // Throws NullReferenceException if the edition field carries no EditionCodeAttribute,
            // since the lookup returns null.
            return edition.GetAttributeValue<EditionCodeAttribute>().EditionCode;
        }

        internal static int GetEncryptionValue(this KeyEditionType edition)
        {
            // Editions without an EditionEncryptionValueAttribute fall back to 0.
            var encryptionValue = edition.GetAttributeValue<EditionEncryptionValueAttribute>();
            if (encryptionValue == null)
            {
                return 0;
            }
            return encryptionValue.Value;
        }

        internal static string GetName(this KeyEditionType edition)
        {
            // Builds a resource lookup name such as "KeyEditionType_EstimatorFlex" from the enum
            // type name and member name.
            return GetName(String.Format("{0}_{1}", typeof(KeyEditionType).Name, edition.ToString()));
        }

        /// <summary>
        /// Returns an edition attribute.
        /// </summary>
        /// <typeparam name="T">The attribute type.</typeparam>
        /// <param name="edition">The KeyEditionType instance.</param>
        /// <returns>The attribute value.</returns>
        private static T GetAttributeValue<T>(this KeyEditionType edition)
            where T : Attribute
        {
            T result = null;

            try
            {
                // Reflection finds the enum member by its name, so this depends on
                // edition.ToString() giving a declared member name; a combined or undefined value
                // makes GetField return null.
                var attributes = typeof(KeyEditionType)
                    .GetField(edition.ToString()).GetCustomAttributes(typeof(T), true);
                // Only the first matching attribute is used; null is returned when none is
                // present.
                if (attributes != null && attributes.Length > 0 && attributes[0] is T)
                {
                    result = (T)attributes[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        private static string GetName(string name)
        {
            // Only the EstimatorFlex edition has a display name here; every other edition returns
            // null.
            switch (name)
            {
                case "KeyEditionType_EstimatorFlex":
                    return RegistrationStrings.KeyEditionType_EstimatorFlex;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Determines whether the given key is a new format key.
        /// </summary>
        /// <param name="key">Product key instance.</param>
        /// <returns>True, if the license is a new format key.</returns>
        internal static bool IsNewFormat(this ProPricerProductKey key)
        {
            return key.Info.IsNewFormat();
        }

        /// <summary>
        /// Determines whether the given keyInfo is a new format keyInfo.
        /// </summary>
        /// <param name="keyInfo">Product key information.</param>
        /// <returns>True, if the license is a new format key.</returns>
        internal static bool IsNewFormat(this ProPricerProductInformation keyInfo)
        {
            // Only Single and Concurrent count as new format; the PrevFormat license types do not.
            return (keyInfo.LicenseType == KeyLicenseType.Single ||
                     keyInfo.LicenseType == KeyLicenseType.Concurrent);
        }

        /// <summary>
        /// Determines whether the expiration type of the key is expiration date.
        /// </summary>
        /// <param name="key">Product key instance.</param>
        /// <returns>True, if the expiration type is expiration date.</returns>
        internal static bool IsExpirationDate(this ProPricerProductKey key)
        {
            return (key.Info.ExpirationType == KeyExpirationType.ExpirationDate);
        }

        /// <summary>
        /// Determines whether the key is a SiteSecure key.
        /// </summary>
        /// <param name="key">Product key instance.</param>
        /// <returns>True, if the key is a SiteSecure key.</returns>
        internal static bool IsSecureSite(this ProPricerProductKey key)
        {
            return (key.Info.Type == KeyType.SecureSite);
        }

        /// <summary>
        /// Determines whether the key edition matches with the specified one.
        /// </summary>
        /// <param name="key">Product key instance.</param>
        /// <param name="edition">Key edition.</param>
        /// <returns>True, if the edition of the key matches with the specified one.</returns>
        internal static bool IsEdition(this ProPricerProductKey key, KeyEditionType edition)
        {
            return (key.Info.Edition == edition);
        }

        public static string GetName<T>(this T value) where T : struct
        {
            Type type = typeof(T);
            // Undefined values return null, so a numeric value with no named member never produces
            // a name.
            if(!Enum.IsDefined(type,value)) return null;
            return Enum.GetName(type,value);
        }

        public static T ToEnum<T>(this string source) where T : struct, IConvertible, IFormattable
        {
            return ToEnum<T>(source,false);
        }

        public static T ToEnum<T>(this string source,bool ignoreCase) where T : struct, IConvertible, IFormattable
        {
            // Enum.Parse throws on a null, empty or unknown name, and it also accepts numeric
            // strings even if they match no defined member.
            return (T)Enum.Parse(typeof(T),source,ignoreCase);
        }

    }


}
