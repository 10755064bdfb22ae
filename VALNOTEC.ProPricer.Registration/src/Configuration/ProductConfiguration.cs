/*
 * Builds read-only product and option settings from XML nodes. ProductConfiguration.Load reads a
 * product's edition and id, then loads each Options/Option child through OptionConfiguration.Load
 * and indexes the options by their Type. Both classes have private constructors and setters, so
 * Load is the only way to create them.
 */
namespace VALNOTEC.ProPricer.Registration.Configuration
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using VALNOTEC.Core;
    using VALNOTEC.Registration.Key;

    [DebuggerDisplay("Id = {Id}, Edition = {Edition}")]
    internal class ProductConfiguration : IIdProvider<int>
    {
        public static ProductConfiguration Load(XmlNode node)
        {
            ProductConfiguration pc = new ProductConfiguration();

            string editionStr = Extensions.GetAttribute(node, "edition");
            // An edition of PREVFORMAT is not looked up, so Edition keeps its default,
            // KeyEditionType.Invalid.
            if (editionStr.CompareTo("PREVFORMAT") != 0)
            {
                pc.Edition = ProPricerInformation.GetEditionByCode(editionStr);
            }
            pc.Id = System.Convert.ToInt32(Extensions.GetAttribute(node, "id"));

            XmlNodeList nodeList = node.SelectNodes("Options/Option");

            foreach (XmlNode childNode in nodeList)
            {
                OptionConfiguration optionConfig = OptionConfiguration.Load(childNode);

                // Dictionary.Add throws ArgumentException when two options share a Type, so the
                // whole load fails on such XML.
                pc.OptionConfigList.Add(optionConfig.Type, optionConfig);
            }

            return pc;
        }

        private ProductConfiguration()
        {
            OptionConfigList = new Dictionary<KeyType, OptionConfiguration>();
        }

        public int Id { get; private set; }

        public KeyEditionType Edition { get; private set; }

        public Dictionary<KeyType, OptionConfiguration> OptionConfigList { get; private set; }
    }

    [DebuggerDisplay("Id = {Id}, Type = {Type}")]
    internal class OptionConfiguration : IIdProvider<int>
    {
        public static OptionConfiguration Load(XmlNode node)
        {
            // Each value comes from the value attribute of a child element; for example
            // <TriggerCode value="42"/> gives TriggerCode 42. Convert.ToInt32 throws
            // FormatException on non-numeric text, and Enum.Parse accepts a case-sensitive member
            // name or a numeric string but throws ArgumentException for an unknown name.
            OptionConfiguration oc = new OptionConfiguration()
            {
                Id = System.Convert.ToInt32(Extensions.GetAttribute(node, "id")),
                Type = (KeyType)System.Enum.Parse(typeof(KeyType), Extensions.GetAttribute(node.SelectSingleNode("Type"), "value")),
                TriggerCode = System.Convert.ToInt32(Extensions.GetAttribute(node.SelectSingleNode("TriggerCode"), "value")),
                TriggerCodeSeed = System.Convert.ToInt32(Extensions.GetAttribute(node.SelectSingleNode("TriggerCodeSeed"), "value")),
                RegKey2Seed = System.Convert.ToInt32(Extensions.GetAttribute(node.SelectSingleNode("RegKey2Seed"), "value"))
            };

            return oc;
        }

        private OptionConfiguration()
        {
        }

        public int Id
        {
            get;
            private set;
        }

        public KeyType Type
        {
            get;
            private set;
        }

        public int TriggerCode
        {
            get;
            private set;
        }

        public int TriggerCodeSeed
        {
            get;
            private set;
        }

        public int RegKey2Seed
        {
            get;
            private set;
        }
    }
}
