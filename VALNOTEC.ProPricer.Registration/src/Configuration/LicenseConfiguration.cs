/*
 * Loads the registration settings once from an XML file and two text files embedded in the
 * executing assembly, and exposes them through a single shared instance. GetInstance creates that
 * instance on first use, and its constructor reads the service URLs, the encryption key
 * identifier, the identifier match threshold, a product configuration per key edition and the
 * author encryption key. The lookup methods then take a product key or its information and pick
 * the matching product or option configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using VALNOTEC.Registration.Key;

using com.softwarekey.Client.Utils;

namespace VALNOTEC.ProPricer.Registration.Configuration
{
    /// <summary>
    /// Configuration settings parsed from the RegistrationConfiguration.xml file embedded in the executing assembly
    /// </summary>
    class LicenseConfiguration
    {
        /// <summary>
        /// Created on the first GetInstance call, after which every call returns this same object,
        /// so the embedded resources are read only once.
        /// </summary>
        private static LicenseConfiguration instance;

        /// <summary>
        /// This is the main constructor of the class
        /// </summary>
        private LicenseConfiguration()
        {
            // Loading happens inside the constructor, so the properties are already filled, or
            // left at their defaults, when GetInstance returns.
            LoadConfigurations();

        }

        /// <summary>
        /// This method loads all of the file resources for the registration
        /// </summary>
        private void LoadConfigurations()
        {
            // Any exception is caught and discarded. Properties assigned before the failing step
            // keep their values and the rest stay null or zero. For example, if the
            // MinIdetifierMatches text is not a number, the URLs and EncryptionKeyId are set, but
            // ProductConfigList and AuthorKey stay null.
            try
            {
                XmlDocument configFileDoc = new XmlDocument();
                using (Stream configFile = Assembly.GetExecutingAssembly().GetManifestResourceStream("VALNOTEC.ProPricer.Registration.Configuration.RegistrationConfiguration.xml"))
                {
                    configFileDoc.Load(configFile);
                    ManualActivationUrl = configFileDoc.SelectSingleNode("/Settings/ManualActivationUrl").InnerText;
                    XmlActivationServiceUrl = configFileDoc.SelectSingleNode("/Settings/XmlActivationServiceUrl").InnerText;
                    XmlLicenseFileServiceUrl = configFileDoc.SelectSingleNode("/Settings/XmlLicenseFileServiceUrl").InnerText;

                    //Transaction Security
                    EncryptionKeyId = configFileDoc.SelectSingleNode("/Settings/EncryptionKeyId").InnerText;
                    // int.Parse throws on non-numeric text, which sends control to the catch
                    // below.
                    MinIdentifierMatches = int.Parse(configFileDoc.SelectSingleNode("/Settings/MinIdetifierMatches").InnerText);

                    ProductConfigList = new Dictionary<KeyEditionType, ProductConfiguration>();
                    foreach (XmlNode productNodes in configFileDoc.SelectNodes("/Settings/Products/Product"))
                    {
                        ProductConfiguration config = ProductConfiguration.Load(productNodes);
                        // Dictionary.Add throws on a repeated edition, so each Product node must
                        // declare a distinct edition.
                        ProductConfigList.Add(config.Edition, config);
                    }

                    EnvelopeKey = GetStringResource("VALNOTEC.ProPricer.Registration.Configuration.EnvelopeKey.key");
                    Envelope = GetStringResource("VALNOTEC.ProPricer.Registration.Configuration.Envelope.key");
                    // AuthorEncryptionKey needs both text resources, so it is built only after
                    // both are read.
                    AuthorKey = new AuthorEncryptionKey(EnvelopeKey, Envelope);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the whole embedded resource as text. A missing resource yields a null stream,
        /// which StreamReader rejects with an exception.
        /// </summary>
        private string GetStringResource(string resourceName)
        {
            using (Stream keyResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(keyResourceStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The first call builds and caches the instance, and later calls return the cached one.
        /// </summary>
        public static LicenseConfiguration GetInstance()
        {
            if (instance == null)
            {
                instance = new LicenseConfiguration();
            }
            return instance;
        }

        /// <summary>
        /// Encryption standard key definition
        /// </summary>
        public AuthorEncryptionKey AuthorKey { get; private set; }

        public string EncryptionKeyId { get; private set; }

        // The minimum number of key identifying fields that a key needs to match when
        // checking whether a license file downloaded from SWKey belongs to the specified key
        public int MinIdentifierMatches { get; private set; }

        public string EnvelopeKey { get; private set; }

        public string Envelope { get; private set; }

        /// <summary>
        /// Fields that are read from the registration configuration file
        /// </summary>
        public string ManualActivationUrl { get; private set; }

        public string XmlActivationServiceUrl { get; private set; }

        public string XmlLicenseFileServiceUrl { get; private set; }

        /// <summary>
        /// Product configurations by key edition
        /// </summary>
        public Dictionary<KeyEditionType, ProductConfiguration> ProductConfigList { get; private set; }

        public OptionConfiguration GetOptionConfiguration(ProPricerProductKey key)
        {
            // Delegates to the overload that takes the key's information.
            return GetOptionConfiguration(key.Information);
        }

        public OptionConfiguration GetOptionConfiguration(ProPricerInformation keyInfo)
        {
            // New-format keys are looked up by their own edition and then their type. Other keys
            // use the Invalid edition entry with the ProPricer_Enterprise option. A missing entry
            // throws KeyNotFoundException.
            if (keyInfo.IsNewFormat())
                return ProductConfigList[keyInfo.Edition].OptionConfigList[keyInfo.Type];
            else
                return ProductConfigList[KeyEditionType.Invalid].OptionConfigList[KeyType.ProPricer_Enterprise];
        }

        public ProductConfiguration GetProductConfiguration(ProPricerProductKey key)
        {
            return GetProductConfiguration(key.Information);
        }

        public ProductConfiguration GetProductConfiguration(ProPricerInformation keyInfo)
        {
            // Applies the same fallback as the option lookup above: old-format keys map to the
            // Invalid edition entry.
            if (keyInfo.IsNewFormat())
                return ProductConfigList[keyInfo.Edition];
            else
                return ProductConfigList[KeyEditionType.Invalid];
        }
    }
}
