/*
 * Reads one product element into a product record. The record holds the element's id and edition
 * attributes and one OptionConfiguration for each Options/Option child. OptionConfiguration.Load
 * builds each option, and the dictionary keys it by its KeyType.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using System;
using System.Collections.Generic;
using System.Xml;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration
{
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, Edition = {Edition}")]
    internal class ProductConfiguration
    {
        public static ProductConfiguration Load(System.Xml.XmlNode node)
        {
            ProductConfiguration productConfiguration = new ProductConfiguration();

            string edtionCode = node.GetAttribute("edition");
            // The PREVFORMAT code skips the lookup, so Edition keeps its default,
            // KeyEditionType.Invalid (0).
            if (edtionCode.CompareTo("PREVFORMAT") != 0)
            {
                productConfiguration.Edition = ProPricerProductInformation.GetEditionByCode(edtionCode);
            }

            productConfiguration.Id = Convert.ToInt32(node.GetAttribute("id"));

            XmlNodeList options = node.SelectNodes("Options/Option");
            foreach (XmlNode optionNode in options)
            {
                OptionConfiguration oConfiguration = OptionConfiguration.Load(optionNode);
                // Dictionary.Add throws ArgumentException if two options in one product share a
                // Type, so each KeyType may appear only once per product.
                productConfiguration.OptionConfigList.Add(oConfiguration.Type, oConfiguration);
            }

            return productConfiguration;
        }

        private ProductConfiguration()
        {
            // Created here so Load can add options at once; a product with no Option nodes keeps
            // an empty dictionary.
            OptionConfigList = new Dictionary<KeyType, OptionConfiguration>();
        }

        public int Id { get; private set; }
        public KeyEditionType Edition { get; private set; }
        public Dictionary<KeyType, OptionConfiguration> OptionConfigList { get; private set; }
    }
}
