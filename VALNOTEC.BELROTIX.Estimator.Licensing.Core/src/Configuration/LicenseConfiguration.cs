/*
 * Loads licensing settings once from an XML file and two key files embedded in the assembly, and
 * serves them through a single lazily created instance. The constructor reads everything up front:
 * service URLs, an encryption key id, a minimum identifier match count, one ProductConfiguration
 * per edition, and an AuthorEncryptionKey built from the two key texts. The lookup methods then
 * map a product key's information to its product or option configuration, and send old-format keys
 * to the Invalid edition's entry.
 */
using com.softwarekey.Client.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration
{
    internal class LicenseConfiguration
    {
        /// <summary>
        /// Created on the first GetInstance call and reused after that; nothing resets it, so the
        /// settings are read once per process.
        /// </summary>
        private static LicenseConfiguration instance;

        private LicenseConfiguration()
        {
            LoadConfigurations();
        }

        /// <summary>
        /// Any exception during loading is swallowed, so properties assigned after the failing step
        /// stay null or zero while earlier ones keep their values.
        /// </summary>
        private void LoadConfigurations()
        {
            try
            {
                var xmldoc = new XmlDocument();

                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration.SetupFiles.RegistrationConfiguration.xml"))
                {
                    xmldoc.Load(stream);

                    ManualActivationUrl = xmldoc.SelectSingleNode("/Settings/ManualActivationUrl").InnerText;
                    XmlActivationServiceUrl = xmldoc.SelectSingleNode("/Settings/XmlActivationServiceUrl").InnerText;
                    XmlLicenseFileServiceUrl = xmldoc.SelectSingleNode("/Settings/XmlLicenseFileServiceUrl").InnerText;
                    EncryptionKeyId = xmldoc.SelectSingleNode("/Settings/EncryptionKeyId").InnerText;

                    // Int32.Parse throws on non-numeric text, which ends loading at this point.
                    MinIdentifierMatches = Int32.Parse(xmldoc.SelectSingleNode("/Settings/MinIdetifierMatches").InnerText);

                    ProductConfigList = new Dictionary<KeyEditionType, ProductConfiguration>();
                    foreach (XmlNode node in xmldoc.SelectNodes("/Settings/Products/Product"))
                    {
                        var prod = ProductConfiguration.Load(node);
                        // Add throws when a second product has the same edition, which ends the
                        // load with the dictionary only partly filled.
                        ProductConfigList.Add(prod.Edition, prod);
                    }


                    EnvelopeKey = GetStringResource("VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration.SetupFiles.EnvelopeKey.key");
                    Envelope = GetStringResource("VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration.SetupFiles.Envelope.key");

                    // Built only after both key texts are read, because it takes them as its
                    // inputs.
                    AuthorKey = new AuthorEncryptionKey(EnvelopeKey, Envelope);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the full text of an embedded resource, read as UTF-8 unless a byte order mark
        /// says otherwise.
        /// </summary>
        private string GetStringResource(string resourceName)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        internal static LicenseConfiguration GetInstance()
        {
            if (instance == null)
            {
                instance = new LicenseConfiguration();
            }

            return instance;
        }

        #region Public Access

        public AuthorEncryptionKey AuthorKey { get; private set; }

        public string EncryptionKeyId { get; private set; }

        public int MinIdentifierMatches { get; private set; }

        public string EnvelopeKey { get; private set; }

        public string Envelope { get; private set; }

        public string ManualActivationUrl { get; private set; }

        public string XmlActivationServiceUrl { get; private set; }

        public string XmlLicenseFileServiceUrl { get; private set; }

        public Dictionary<KeyEditionType, ProductConfiguration> ProductConfigList { get; private set; }

        public OptionConfiguration GetOptionConfiguration(ProPricerProductKey key)
        {
            return this.GetOptionConfiguration(key.Info);
        }

        public OptionConfiguration GetOptionConfiguration(ProPricerProductInformation keyInfo)
        {
            // Old-format keys skip the key's edition and type and always get the Full option of
            // the Invalid edition; a missing dictionary entry throws KeyNotFoundException.
            if (keyInfo.IsNewFormat() == false)
            {
                return ProductConfigList[KeyEditionType.Invalid].OptionConfigList[KeyType.Full];
            }

            return ProductConfigList[keyInfo.Edition].OptionConfigList[keyInfo.Type];
        }

        public ProductConfiguration GetProductConfiguration(ProPricerProductKey key)
        {
            return this.GetProductConfiguration(key.Info);
        }

        public ProductConfiguration GetProductConfiguration(ProPricerProductInformation keyInfo)
        {
            // Uses the same old-format rule as the option lookup, so such keys get the Invalid
            // edition's product entry.
            if (keyInfo.IsNewFormat() == false)
            {
                return ProductConfigList[KeyEditionType.Invalid];
            }

            return ProductConfigList[keyInfo.Edition];
        }

        #endregion
    }
}
