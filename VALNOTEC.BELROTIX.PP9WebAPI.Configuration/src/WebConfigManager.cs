/*
 * Reads and writes three string settings (server name, port, registration key) in one XPath
 * section of Web.config in the current working directory, through an XmlConfigManager created in
 * the constructor. The property setters only change the values held by that manager, and Save or
 * Update hands them to its Save.
 */
using VALNOTEC.BELROTIX.Configuration.Xml;
using System;
using System.IO;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration
{
    public class WebConfigManager
    {
        private static readonly String XPathBase = "/configuration/applicationSettings/VALNOTEC.BELROTIX.PP9WebAPI.Properties.Settings";
        private static readonly String ConfigFilename = "Web.config";

        private XmlConfigManager ConfigFile { get; set; }

        public WebConfigManager()
        {
            // The path is fixed here, but ConfigFilePath is recomputed from the working directory
            // on every read, so the two can differ if the directory changes later.
            ConfigFile = new XmlConfigManager(ConfigFilePath);
        }

        public String ConfigFilePath { get => Path.Combine(Directory.GetCurrentDirectory(), ConfigFilename); }

        public String ServerName
        {
            get
            {
                return ConfigFile.GetSetting(XPathBase, "ServerName");
            }

            set
            {
                ConfigFile.SetSetting(XPathBase, "ServerName", value);
            }
        }

        public String ServerPort
        {
            get
            {
                return ConfigFile.GetSetting(XPathBase, "ServerPort");
            }

            set
            {
                ConfigFile.SetSetting(XPathBase, "ServerPort", value);
            }
        }

        public String RegistrationKey
        {
            get
            {
                // This property is stored under the setting name "Key", not "RegistrationKey".
                return ConfigFile.GetSetting(XPathBase, "Key");
            }

            set
            {
                ConfigFile.SetSetting(XPathBase, "Key", value);
            }
        }

        public void Save()
        {
            ConfigFile.Save();
        }

        public void Update(String server, String port, String key)
        {
            ServerName = server;
            ServerPort = port;
            RegistrationKey = key;
            Save();
        }
    }
}
