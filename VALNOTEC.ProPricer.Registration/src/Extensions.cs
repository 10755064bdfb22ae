/*
 * Extension helpers that read optional XML attributes, turn edition enum values into localized
 * names and into values stored in attributes on the enum fields, and classify a product key by its
 * license type, key type and expiration type. The three edition helpers use GetAttributeValue,
 * which reflects over the enum field whose name matches the value. Each key predicate reads
 * key.Information, and IsLease builds on IsFull.
 */
using System;
using System.Diagnostics;
using System.Xml;
using VALNOTEC.Registration.Key;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration
{
    static class Extensions
    {
        internal static String GetAttribute(this XmlNode node, String name)
        {
            // Returns null instead of throwing when the node has no attribute with this name.
            return node.Attributes[name] == null ? null : node.Attributes[name].Value;
        }

        internal static String GetName(this KeyEditionType edition)
        {
            // The resource key is the enum type name, an underscore and the member name, so a
            // member named Foo looks up KeyEditionType_Foo.
            String s = String.Format("{0}_{1}", typeof(KeyEditionType).Name, edition);
            return RegistrationStrings.ResourceManager.GetString(s);
        }

        internal static Int32 GetEncryptionValue(this KeyEditionType edition)
        {
            EditionEncryptionValueAttribute attrib = GetAttributeValue<EditionEncryptionValueAttribute>(edition);
            // Editions without an EditionEncryptionValueAttribute map to 0.
            return attrib == null ? 0 : attrib.Value;
        }

        internal static String GetCode(this KeyEditionType edition)
        {
            // Every edition passed here must carry an EditionCodeAttribute, because the result is
            // dereferenced without a null check.
            return GetAttributeValue<EditionCodeAttribute>(edition).EditionCode;
        }

        private static T GetAttributeValue<T>(this KeyEditionType edition) where T : Attribute
        {
            try
            {
                // The field is found by the value's ToString name, so a value that is not a
                // declared member has no matching field and throws here. The exception is traced
                // and then rethrown.
                Object[] attributes = typeof(KeyEditionType).GetField(edition.ToString()).GetCustomAttributes(typeof(T), true);
                // Only the first matching attribute is used.
                if (attributes != null && attributes.Length > 0)
                    if (attributes[0] is T)
                        return (T)attributes[0];
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                throw e;
            }
            // Null means the field has no attribute of type T.
            return null;
        }

        internal static Boolean IsNewFormat(this ProPricerProductKey key)
        {
            return IsNewFormat(key.Information);
        }

        /// <summary>
        /// Unlike IsSingle and IsConcurrent, this does not count the Prev or BuildSpecific license
        /// types.
        /// </summary>
        internal static Boolean IsNewFormat(this ProPricerInformation keyInfo)
        {
            //Must be Concurrent(6) or Single(8)
            return (keyInfo.LicenseType == KeyLicenseType.ConcurrentNew || keyInfo.LicenseType == KeyLicenseType.SingleNew);
        }

        /// <summary>
        /// A key is single if it has any of the three single license types: new, build specific or
        /// previous.
        /// </summary>
        internal static Boolean IsSingle(this ProPricerProductKey key)
        {
            //Must be Single(8),Single(11) or Single(9)
            return (key.Information.LicenseType == KeyLicenseType.SingleNew
                || key.Information.LicenseType == KeyLicenseType.SingleBuildSpecific
                || key.Information.LicenseType == KeyLicenseType.SinglePrev);
        }

        internal static Boolean IsConcurrent(this ProPricerProductKey key)
        {
            //Must be Concurrent(6) or  Concurrent(12) Concurrent(7)
            return (key.Information.LicenseType == KeyLicenseType.ConcurrentNew
                || key.Information.LicenseType == KeyLicenseType.ConcurrentBuildSpecific
                || key.Information.LicenseType == KeyLicenseType.ConcurrentPrev);
        }

        internal static Boolean IsBuildSpecific(this ProPricerProductKey key)
        {
            return IsBuildSpecific(key.Information);
        }

        internal static Boolean IsBuildSpecific(this ProPricerInformation keyInfo)
        {
            //Must be Concurrent(12) or Single(11)
            return (keyInfo.LicenseType == KeyLicenseType.ConcurrentBuildSpecific || keyInfo.LicenseType == KeyLicenseType.SingleBuildSpecific);
        }

        /// <summary>
        /// Delegates to the static ProPricerProductKey.GetVersion.
        /// </summary>
        internal static String GetVersion(this ProPricerProductKey key)
        {
            return ProPricerProductKey.GetVersion(key);
        }

        internal static Boolean IsFull(this ProPricerProductKey key)
        {
            return key.Information.Type == KeyType.Commercial;
        }

        internal static Boolean IsEvaluation(this ProPricerProductKey key)
        {
            return key.Information.Type == KeyType.Evaluation;
        }

        internal static Boolean IsSecureSite(this ProPricerProductKey key)
        {
            return key.Information.Type == KeyType.SecureSite;
        }

        internal static Boolean IsLease(this ProPricerProductKey key)
        {
            // A BetaLease key is always a lease. A commercial key is a lease only when it expires
            // on a fixed date. Evaluation keys with a date expiration do not count.
            return key.Information.Type == KeyType.BetaLease || (key.IsFull() && key.Information.ExpirationType == KeyExpirationType.Date);
        }

        internal static Boolean IsExpirationDate(this ProPricerProductKey key)
        {
            return key.Information.ExpirationType == KeyExpirationType.Date;
        }

        internal static Boolean IsEdition(this ProPricerProductKey key, KeyEditionType edition)
        {
            return key.Information.Edition == edition;
        }
    }
}
