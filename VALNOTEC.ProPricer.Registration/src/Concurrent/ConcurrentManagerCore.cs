/*
 * Keeps concurrent product keys in an XML document of the form <keys><key value=...
 * activationdate=.../></keys> and mirrors them in a set of ProPricerConcurrentKey looked up by
 * edition. Subclasses supply the file name and how the file is read and written. This class edits
 * the XmlDocument in memory, and SaveAndReloadConfig then writes it out and reloads it from disk,
 * so the key set comes from the saved file. Each load builds a fresh set, so the set holds only
 * what the last load parsed.
 */
namespace VALNOTEC.ProPricer.Registration.Concurrent
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.Registration.Key;
    using VALNOTEC.ProPricer.Registration;
    using VALNOTEC.ProPricer.Registration.Resources;

    internal abstract class ConcurrentManagerCore
    {
        /// <summary>
        /// Default key passed to encryption and decryption through GetPasswordKey;
        /// DebuggerBrowsable hides it from debugger variable views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly string keyPassword = "CONCURRENT_CONFIG_PASSWORD_PLACEHOLDER";

        private KeyedSet<KeyEditionType, ProPricerConcurrentKey> keys;
        private XmlDocument config;

        protected static readonly string licenseFolderName = "Licenses";

        protected abstract string ConcurrentFileName { get; }

        public bool IsLoaded { get; protected set; }

        public string ConcurrentConfigPath { get; protected set; }

        /// <summary>
        /// The Licenses folder under the application base directory; ProPricerConcurrentKey creates
        /// it when missing.
        /// </summary>
        public static string ActivationPath
        {
            get { return System.IO.Path.Combine(ConcurrentManagerCore.CurrentDirectory, licenseFolderName); }
        }

        protected static string CurrentDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public KeyedSet<KeyEditionType, ProPricerConcurrentKey> ConcurrentKeys
        {
            get { return keys; }
        }

        protected virtual string GetPasswordKey()
        {
            return keyPassword;
        }

        public bool AddKey(string key)
        {
            // A key added without a date is stored with DateTime.MinValue.
            return AddKey(key, DateTime.MinValue);
        }

        /// <summary>
        /// Returns false when the document has no /keys root. Otherwise the result is IsLoaded
        /// after the save and reload, and any exception during append, save or reload is traced and
        /// becomes false. No check for an existing node with the same value is made here.
        /// </summary>
        public bool AddKey(string key, DateTime date)
        {
            XmlNode keyNode = GetXmlNode(new ProPricerConcurrentKey(key, date));
            XmlNode child = GetKeyCollectionNode();

            if (child == null)
            {
                return false;
            }

            try
            {
                child.AppendChild(keyNode);
                return SaveAndReloadConfig();
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return false;
            }
        }

        public bool Activated(KeyEditionType type, DateTime date)
        {
            // The entry is read before RemoveKey because that call reloads and replaces keys.
            // Re-adding the same key text with the new date changes only its activation date, and
            // && skips the add when removal fails.
            ProPricerConcurrentKey key = keys[type];
            return RemoveKey(key.Id) &&
                   AddKey(key.Key.ToString(), date);
        }

        public bool RemoveKey(KeyEditionType type)
        {
            ProPricerConcurrentKey concurrentKey = keys[type];

            XmlNode child = GetKeyCollectionNode();

            if (child == null)
            {
                return false;
            }

            try
            {
                // A key with no matching node makes SelectNode return null and RemoveChild throw,
                // which the catch turns into false.
                XmlNode node = SelectNode(concurrentKey);
                child.RemoveChild(node);

                return SaveAndReloadConfig();
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }

        public bool KeyExists(KeyEditionType type)
        {
            return keys.Contains(type);
        }

        public bool KeyExists(string key)
        {
            // Linear scan comparing each key's string form using ordinal, case-sensitive equality.
            foreach (ProPricerConcurrentKey concurrentKey in keys)
            {
                if (concurrentKey.Key.ToString() == key)
                {
                    return true;
                }
            }
            
            return false;
        }

        public void RefreshKeys()
        {
            // Exceptions from LoadConfigCore or XML parsing propagate, and then IsLoaded keeps its
            // previous value.
            IsLoaded = LoadConfig(ConcurrentConfigPath);
        }

        protected void SaveConfig()
        {
            SaveConfig(ConcurrentConfigPath);
        }

        protected void SaveConfig(string path)
        {
            SaveConfigCore(path, GetXmlConfig());
        }

        protected bool LoadConfig(string path)
        {
            string xml = LoadConfigCore(path);
            LoadXmlConfig(xml);
            return LoadKeys();
        }

        protected bool SaveAndReloadConfig()
        {
            SaveConfig();
            RefreshKeys();
            // False when the reload hit a key that failed to parse.
            return IsLoaded;
        }

        protected abstract void SaveConfigCore(string path, string data);

        protected abstract string LoadConfigCore(string path);

        private void LoadXmlConfig(string xml)
        {
            config = new XmlDocument();
            config.LoadXml(xml);
        }

        private bool LoadKeys()
        {
            keys = IdProvider.CreateKeyedSet<KeyEditionType, ProPricerConcurrentKey>(EqualityComparer<KeyEditionType>.Default);
            return LoadKeysCore();
        }

        protected virtual bool LoadKeysCore()
        {
            // Nodes missing either attribute are skipped silently. The first key that fails to
            // parse stops the loop and returns false, leaving keys with only the entries before
            // it.
            foreach (XmlNode keyNode in config.SelectNodes("/keys/key"))
            {
                XmlAttribute keyAttribute = keyNode.Attributes["value"];
                XmlAttribute dateAttribute = keyNode.Attributes["activationdate"];

                if (keyAttribute != null && dateAttribute != null)
                {
                    // The date is read with DateTime.Parse under the current culture, matching the
                    // ToString used in GetXmlNode, so a file written under another culture may
                    // fail to parse.
                    ProPricerConcurrentKey concurrentKey = new ProPricerConcurrentKey(keyAttribute.Value, dateAttribute.Value);

                    if (concurrentKey.Error == null)
                    {
                        keys.Add(concurrentKey);
                    }
                    else
                    {
                        Trace.WriteLine(string.Format(RegistrationStrings.ConcurrentErrorReadingConfig, concurrentKey.Error.Message));
                        return false;
                    }
                }
            }

            return true;
        }

        protected virtual XmlNode GetKeyCollectionNode()
        {
            return config.SelectSingleNode("/keys");
        }

        protected virtual XmlNode GetXmlNode(ProPricerConcurrentKey key)
        {
            XmlNode node = config.CreateNode(XmlNodeType.Element, "key", "");

            AppendAttribute(node, "value", key.Key.ToString());
            AppendAttribute(node, "activationdate", key.ActivationDate.ToString());

            return node;
        }
        
        protected virtual XmlNode SelectNode(ProPricerConcurrentKey key)
        {
            // For a key whose text is ABC this selects /keys/key[@value='ABC'].
            return config.SelectSingleNode(string.Format("/keys/key[@value='{0}']", key.Key));
        }

        private void AppendAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = config.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        protected string GetXmlConfig()
        {
            return config.OuterXml;
        }
    }
}
