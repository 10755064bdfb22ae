/*
 * Holds a client's server name, port and connection name, which it reads from and writes back to
 * an XML appSettings document kept in ppcfg. Both constructors first load a default document
 * embedded in the assembly and copy its three values into the properties.
 * LoadConfiguration(filePath) replaces that document with a decrypted file. SaveToFile copies the
 * properties back into the same document before encrypting it to disk.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace VALNOTEC.ProPricer.Configuration.Client
{
    public class ClientConfiguration
    {
        private const string KeyPath = "/configuration/appSettings/add[@key='{0}']";

        internal static string keyPassword = "KEY_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// SaveToFile edits this document in place, so any other settings it holds are written back
        /// unchanged.
        /// </summary>
        internal XmlDocument ppcfg;

        public ClientConfiguration()
        {
            LoadConfiguration();
            // Replaces the port just read from the embedded document with DbConfigurationManager's
            // default port.
            ServerPort = DbConfigurationManager.DefaultServerPort;
        }

        public ClientConfiguration(string serverName, int serverPort, string connectionName)
        {
            LoadConfiguration();
            // These arguments override the three values just read from the embedded document.
            ServerName = serverName;
            ServerPort = serverPort;
            ConnectionName = connectionName;            
        }

        public string ServerName { get; set; }

        public int ServerPort { get; set; }

        public string ConnectionName { get; set; }

        private static string ServerAddressKey { get { return String.Format(KeyPath, "ServerAddress"); } }

        private static string ServerPortKey { get { return String.Format(KeyPath, "ServerPort"); } }

        private static string ConnectionNameKey { get { return String.Format(KeyPath, "ConnectionName"); } }

        public void LoadConfiguration(string filePath)
        {
            ppcfg = new XmlDocument();
            try
            {
                // Any exception raised while reading, decrypting, parsing or filling the
                // properties is rethrown as ClientConfigurationException, with the cause attached.
                ppcfg.LoadXml(ConfigurationSecurity.DecryptData(File.ReadAllText(filePath), keyPassword));
                FillProperties();
            }
            catch (Exception exception)
            {
                throw new ClientConfigurationException("PROPRICER configuration file does not exist or has wrong format.", exception);
            }
        }

        public void SaveToFile(string path)
        {
            // The properties are copied into the document first; otherwise changes made through
            // them would not reach the file.
            UpdateBase();
            File.WriteAllText(path, ConfigurationSecurity.EncryptData(ppcfg.OuterXml, keyPassword));
        }

        private void LoadConfiguration()
        {
            ppcfg = new XmlDocument();
            const string resourceName = "VALNOTEC.ProPricer.Configuration.Client.ProPricer.config.ppc";
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // The embedded resource is read as plain XML, whereas LoadConfiguration(filePath)
                // decrypts its file first.
                ppcfg.Load(stream);
            }

            FillProperties();
        }

        private void FillProperties()
        {
            XmlNode serverNode = ppcfg.SelectSingleNode(ServerAddressKey);
            XmlNode portNode = ppcfg.SelectSingleNode(ServerPortKey);
            XmlNode connectionNode = ppcfg.SelectSingleNode(ConnectionNameKey);

            // Each of the three key nodes must exist with a value attribute; otherwise a
            // NullReferenceException is thrown here.
            ServerName = serverNode.Attributes["value"].Value;

            int port;
            // An unparsable value leaves port at 0 without an error, e.g. "abc" gives ServerPort
            // 0.
            Int32.TryParse(portNode.Attributes["value"].Value, out port);
            ServerPort = port;

            ConnectionName = connectionNode.Attributes["value"].Value;
        }

        private void UpdateBase()
        {
            // The keys must already exist in the document, because missing nodes are not created
            // here.
            ppcfg.SelectSingleNode(ServerAddressKey).Attributes["value"].Value = ServerName;
            ppcfg.SelectSingleNode(ServerPortKey).Attributes["value"].Value = ServerPort.ToString();
            ppcfg.SelectSingleNode(ConnectionNameKey).Attributes["value"].Value = ConnectionName;
        }
    }

    /// <summary>
    /// LoadConfiguration(filePath) throws this to wrap whatever caused the load to fail.
    /// </summary>
    public class ClientConfigurationException : Exception
    {
        public ClientConfigurationException(string error)
            : base(error)
        {
        }

        public ClientConfigurationException(string error, Exception innerException)
            : base(error, innerException)
        {
        }
    }
}
