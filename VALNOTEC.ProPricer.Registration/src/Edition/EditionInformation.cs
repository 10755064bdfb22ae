/*
 * Exposes edition details read from an embedded XML resource and checks an encoded edition number
 * against them. The static info instance loads the resource when the class is first used. Code,
 * Description and DescriptionExtra read attributes of /data/edition and return an empty string
 * when the node or attribute is missing. IsValidEdition converts the input to a KeyEditionType
 * through ProPricerInformation and compares that edition's code with the resource's code.
 */
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Registration.Edition
{
    using System.Xml;
    using System.IO;
    using System.Reflection;

    internal class EditionInformation
    {
        public static XmlDocument XmlEditionData
        {
            get { return info.XmlEditionData; }
        }

        public static string Code
        {
            get { return info.Code; }
        }

        public static string Description
        {
            get { return info.Description; }
        }

        public static string DescriptionExtra
        {
            get { return info.DescriptionExtra; }
        }

        private static readonly EditionInfoBase info = new EditionInfoBase();

        public static bool IsValidEdition(string encryptedCode)
        {
            // Equals here is an ordinal, case-sensitive string comparison.
            return info.Code.Equals(DecryptEditionCode(encryptedCode));
        }

        private static string DecryptEditionCode(string code)
        {
            int inputEdition;
            // A TryParse failure leaves inputEdition at 0, so non-numeric input such as "abc" is
            // looked up as encryption value 0.
            int.TryParse(code, out inputEdition);
            KeyEditionType inputInfo = ProPricerInformation.GetEditionByEncryptionValue(inputEdition);
            return Extensions.GetCode(inputInfo);
        }

        private class EditionInfoBase
        {
            private XmlDocument editionData;

            public EditionInfoBase()
            {
                LoadXml("VALNOTEC.ProPricer.Registration.Edition.EditionFeatures.ppe");
            }

            public void LoadXml(string resourceName)
            {
                editionData = new XmlDocument();
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

                // Any load failure, including a missing resource, is swallowed and leaves an empty
                // document, so Code and both description properties then return empty strings.
                try
                {
                    editionData.Load(stream);
                }
                catch (System.Exception)
                {
                }
            }

            public XmlDocument XmlEditionData
            {
                get { return editionData; }
            }

            public string Code
            {
                get
                {
                    return GetValue("/data/edition", "code");
                }
            }

            public string Description
            {
                get
                {
                    return GetValue("/data/edition", "description");
                }
            }

            public string DescriptionExtra
            {
                get
                {
                    return GetValue("/data/edition", "extra");
                }
            }

            private string GetValue(string xpath, string attributeName)
            {
                XmlAttribute attribute = GetAttribute(xpath, attributeName);

                if (attribute != null)
                {
                    return attribute.Value;
                }

                return string.Empty;
            }

            private XmlAttribute GetAttribute(string xpath, string attributeName)
            {
                XmlNode node = editionData.SelectSingleNode(xpath);
                // Attributes[name] returns null for a missing attribute, and GetValue maps that to
                // an empty string.
                return node != null ? node.Attributes[attributeName] : null;
            }
        }
    }
}
