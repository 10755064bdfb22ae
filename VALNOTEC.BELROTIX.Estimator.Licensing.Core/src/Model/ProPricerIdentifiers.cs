/*
 * Supplies a schema-name system identifier and an algorithm that yields exactly one of them, named
 * "SchemaName" and valued with the string given to the algorithm, or "SchemaName" when none was
 * given.
 */
using System;
using System.Collections.Generic;
using com.softwarekey.Client.Licensing;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public class SchemaNameIdentifier : SystemIdentifier
    {
        /// <summary>
        /// Static counter shared by every instance; the parameterless and one-argument constructors
        /// append it to the name and then increment it, giving "SchemaNameIdentifier1", then
        /// "SchemaNameIdentifier2".
        /// </summary>
        protected static int m_schemaNameIdentifierId = 1;
        private const string schemaNameType = "SchemaNameIdentifier";

        public SchemaNameIdentifier()
        {
            m_name = schemaNameType + m_schemaNameIdentifierId;
            ++m_schemaNameIdentifierId;
        }

        public SchemaNameIdentifier(string value)
        {
            m_name = schemaNameType + SchemaNameIdentifier.m_schemaNameIdentifierId;
            ++SchemaNameIdentifier.m_schemaNameIdentifierId;
            this.m_value = value;
        }

        public SchemaNameIdentifier(string name, string value)
            : base(name, value)
        {
        }

        public SchemaNameIdentifier(string name, string value, string hash)
            : base(name, value, hash, schemaNameType)
        {
        }

        public override string Type
        {
            get { return schemaNameType; }
        }
    }

    public class SchemaNameIdentifierAlgorithm : SystemIdentifierAlgorithm
    {
        private const string thisAlgorithmId = "SchemaName";
        private string algorithm = null;

        public SchemaNameIdentifierAlgorithm()
            : base(thisAlgorithmId)
        {
        }

        /// <summary>
        /// The same string serves as the base algorithm id and as the produced identifier's value.
        /// </summary>
        public SchemaNameIdentifierAlgorithm(string algorithm)
            : base(algorithm)
        {
            this.algorithm = algorithm;
        }

        /// <summary>
        /// Builds a fresh one-item list on each call.
        /// </summary>
        public override List<SystemIdentifier> GetIdentifiers()
        {
            return new List<SystemIdentifier>
            {
                new SchemaNameIdentifier(thisAlgorithmId, algorithm ?? thisAlgorithmId)
            };
        }
    }
}
