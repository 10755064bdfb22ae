/*
 * Builds an option record from one XML element: the id comes from the element's own attribute, and
 * Type, TriggerCode, TriggerCodeSeed and RegKey2Seed come from the value attribute of the child
 * elements with those names.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using System;
using System.Xml;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration
{
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, Type = {Type}")]
    internal class OptionConfiguration
    {
        public static OptionConfiguration Load(System.Xml.XmlNode node)
        {
            OptionConfiguration configuration = new OptionConfiguration();

            configuration.Id = Convert.ToInt32(node.GetAttribute("id"));
            // Enum.Parse accepts a KeyType member name, matched case-sensitively, or a numeric
            // string; any other text throws ArgumentException.
            configuration.Type = (KeyType)Enum.Parse(typeof(KeyType), node.SelectSingleNode("Type").GetAttribute("value"));

            configuration.TriggerCode = Convert.ToInt32(node.SelectSingleNode("TriggerCode").GetAttribute("value"));
            configuration.TriggerCodeSeed = Convert.ToInt32(node.SelectSingleNode("TriggerCodeSeed").GetAttribute("value"));
            configuration.RegKey2Seed = Convert.ToInt32(node.SelectSingleNode("RegKey2Seed").GetAttribute("value"));

            return configuration;
        }

        /// <summary>
        /// Private, so instances come only from Load, and the private setters keep the values fixed
        /// after loading.
        /// </summary>
        private OptionConfiguration()
        {
        }

        public int Id { get; private set; }
        public KeyType Type { get; private set; }
        public int TriggerCode { get; private set; }
        public int TriggerCodeSeed { get; private set; }
        public int RegKey2Seed { get; private set; }

    }
}
