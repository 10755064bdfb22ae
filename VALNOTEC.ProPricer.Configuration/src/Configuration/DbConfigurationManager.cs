/*
 * Keeps one process-wide set of database server definitions and server options, stored as
 * encrypted XML in DBConfig.binx next to the executing assembly. GetInstance builds the instance
 * on first use. Its constructor reads the file, creating a default one or upgrading an older
 * DBConfig.bin or an older-header file first, then parses the ServerConfiguration port and
 * log-users settings and every DBServer element into a keyed set. Editing methods change the
 * in-memory XmlDocument and rewrite the whole encrypted file, and some then parse it again. Only a
 * NotSupportedException escapes loading; any other failure just leaves IsDBConfigLoaded false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace VALNOTEC.ProPricer.Configuration
{
    /// <summary>
    /// Only GetInstance and ReloadData create instances, through the private constructor.
    /// </summary>
    internal sealed class DbConfigurationManager
    {
        public const int DefaultServerPort = 8093;
        private const bool DefaultLogUsers = false;
        private const string PortAttributeName = "ServerPort";
        private const string LogUsersAttributeName = "LogUsers";

        private static DbConfigurationManager instance;

        //Version byte is only used for encrypted DBConfigs
        private const byte currentHeader = 2;

        private const string dbConfigFileName = "DBConfig.binx";

        private static readonly string keyPassword = "KEY_PASSWORD_PLACEHOLDER";

        //each instance of this class only reads ONE dbconfig.xml file
        private XmlDocument dbConfig = new XmlDocument();

        //variables to keep track of different server's configurations
        private VALNOTEC.Core.Collections.KeyedSet<string, DbConfigurationData> dataServers;

        private int serverPort;
        private bool logUsers;

        /// <summary>
        /// A stored port outside this inclusive range, 1024 to 65535, makes loading fail.
        /// </summary>
        public static int MinValidPort = 1024;
        public static int MaxValidPort = UInt16.MaxValue;

        private DbConfigurationManager()
        {
            // This is false when reading or parsing failed at any step. DataServers may then still
            // be null, which ConnectionsAvailable treats as having no connections.
            this.IsDBConfigLoaded = LoadDbConfigData();
        }

        /// <summary>
        /// reads the config xml document and parses it into DbConfigurationData objects
        /// </summary>
        private bool LoadDbConfigData()
        {
            try
            {
                // Most read failures yield an empty string here, which makes LoadXml throw so the
                // method returns false.
                string dbConfigXml = ReadDbConfig();
                dbConfig.LoadXml(dbConfigXml);

                // Server options are parsed before the servers, so a bad port stops the servers
                // from being parsed at all.
                LoadServerOptions();
                LoadDataServers();
            }
            catch (NotSupportedException)
            {
                throw; // DBConfig file version not supported.
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.Message);
                return false;
            }

            return true;
        }

        private void LoadServerOptions()
        {
            var serverSettings = GetServerConfigNode();

            var serverPortAttrValue = GetAttributeValue(serverSettings, PortAttributeName);
            // A missing ServerConfiguration node or a blank attribute falls back to 8093. A
            // non-integer value makes XmlConvert throw, and loading then fails.
            this.serverPort = serverSettings != null && !String.IsNullOrWhiteSpace(serverPortAttrValue) 
                ? XmlConvert.ToInt32(serverPortAttrValue) 
                : DefaultServerPort;
            // Both bounds are inclusive, e.g. 80 or 70000 is rejected.
            if (this.serverPort < MinValidPort || this.serverPort > MaxValidPort)
                throw new Exception("Port out of range.");

            var logUsersAttrValue = GetAttributeValue(serverSettings, LogUsersAttributeName);
            // Lower-casing lets values such as True or TRUE parse, since XmlConvert.ToBoolean only
            // accepts true, false, 1 and 0.
            this.logUsers = serverSettings != null && !String.IsNullOrWhiteSpace(logUsersAttrValue) 
                ? XmlConvert.ToBoolean(logUsersAttrValue.ToLower()) 
                : DefaultLogUsers;
        }

        private void LoadDataServers()
        {
            // The set is rebuilt from scratch on every call, and its keys compare without regard
            // to case.
            this.dataServers = VALNOTEC.Core.IdProvider.CreateKeyedSet<string, DbConfigurationData>(StringComparer.OrdinalIgnoreCase);

            var serversToDelete = new List<XmlNode>(0);
            // DBServers must exist under the document element; otherwise the null root node makes
            // this throw and loading fails.
            var serverNodes = GetRootNode().SelectNodes("DBServer");
            foreach (XmlElement currentNode in serverNodes)
            {
                var name = currentNode.GetAttribute("Name");
                // A blank Name aborts the whole load instead of skipping just that server.
                if (String.IsNullOrWhiteSpace(name))
                    throw new Exception("Name is required.");

                var description = currentNode.GetAttribute("Description");
                DBType type = Core.EnumDescriptor.ToEnum<DBType>(currentNode.GetAttribute("Type"), true);

                var properties = currentNode.SelectNodes("ConnectionProperties/ConnectionProperty");

                try
                {
                    // The first definition of a key wins. Later duplicates are collected here and
                    // removed from the document once the loop ends.
                    this.dataServers.Add(new DbConfigurationData(name, description, type, properties));
                }
                catch (VALNOTEC.Core.Collections.DuplicateKeyException)
                {
                    serversToDelete.Add(currentNode);
                }
            }

            // The file is rewritten only when duplicates were found; a load without duplicates
            // writes nothing here.
            if (serversToDelete.Count > 0)
            {
                foreach (XmlNode node in serversToDelete)
                    GetRootNode().RemoveChild(node);

                SaveDbConfig(dbConfig.OuterXml); //Save De DbConfigurationData without the duplicated nodes
            }
        }

        private XmlNode GetRootNode()
        {
            // This relative path means DBServers must be a direct child of the document element.
            return dbConfig.DocumentElement.SelectSingleNode("DBServers");
        }

        private XmlNode GetServerConfigNode()
        {
            // This absolute path requires the document element to be named Data.
            return dbConfig.DocumentElement.SelectSingleNode("/Data/ServerConfiguration");
        }

        /// <summary>
        /// Builds the skeleton used when no config file exists: port 8093, LogUsers false and an
        /// empty DBServers list.
        /// </summary>
        private string GetDefaultDbConfig()
        {
            StringBuilder dbConfigStringBuilder = new StringBuilder();
            dbConfigStringBuilder.AppendLine(this.dbConfig.CreateXmlDeclaration("1.0", "utf-8", "").OuterXml);
            dbConfigStringBuilder.AppendLine("<Data>");
            dbConfigStringBuilder.AppendLine(String.Format("<ServerConfiguration {0}=\"{1}\" {2}=\"false\" />", PortAttributeName, DefaultServerPort, LogUsersAttributeName));
            dbConfigStringBuilder.AppendLine("\t<DBServers>");
            dbConfigStringBuilder.AppendLine("\t</DBServers>");
            dbConfigStringBuilder.AppendLine("</Data>");

            return dbConfigStringBuilder.ToString();
        }

        /// <summary>
        /// The skeleton is saved before it is returned, so the next start finds an existing file.
        /// </summary>
        private string CreateNewDbConfig()
        {
            var cfg = GetDefaultDbConfig();
            SaveDbConfig(cfg);
            return cfg;
        }

        /// <summary>
        /// Returns null for a null node or a missing attribute, which callers treat the same as a
        /// blank value.
        /// </summary>
        private string GetAttributeValue(XmlNode node, string attribute)
        {
            if (node != null && node.Attributes[attribute] != null)
                return node.Attributes[attribute].Value;

            return null;
        }

        /// <summary>
        /// Runs only when ServerConfiguration is missing. It writes both current field values, so
        /// changing one option also records the other.
        /// </summary>
        private void AddServerConfigurationNode()
        {
            var newServerConfigNode = this.dbConfig.CreateNode(XmlNodeType.Element, "ServerConfiguration", "");
            AppendAttribute(newServerConfigNode, PortAttributeName, XmlConvert.ToString(this.serverPort));
            AppendAttribute(newServerConfigNode, LogUsersAttributeName, XmlConvert.ToString(this.logUsers));

            // Insert ServerConfiguration before DBServers,
            // to maintain logical xml node ordering
            this.dbConfig.DocumentElement.InsertBefore(newServerConfigNode, GetRootNode());
        }

        private void AppendAttribute(XmlNode node, string name, string value)
        {
            var newAttribute = this.dbConfig.CreateAttribute(name);
            newAttribute.Value = value;
            node.Attributes.Append(newAttribute);
        }

        /// <summary>
        /// This is the way the entire program gains access to the config manager object,
        /// cannot use the traditional contructor approach because we don't have a single
        /// way to find the connection string.
        /// </summary>
        public static DbConfigurationManager GetInstance()
        {
            // The instance is created on the first call and reused after that; ReloadData replaces
            // it.
            if (instance == null)
            {
                instance = new DbConfigurationManager();
            }
            return instance;
        }

        public static void ReloadData()
        {
            // A freshly loaded instance replaces the shared one, but references taken earlier from
            // GetInstance keep the old data.
            instance = new DbConfigurationManager();
        }

        internal void ChangeServerPort(int port)
        {
            // The field is set first because SetPort reads it. The port is not range-checked here,
            // although the next load rejects values outside MinValidPort to MaxValidPort.
            this.serverPort = port;
            SetPort();
            // Saves without parsing the file again, so the in-memory servers stay as they are.
            SaveDbConfig(this.dbConfig.OuterXml);
        }

        private void SetPort()
        {
            // Handles three cases: create the whole ServerConfiguration node, add the missing
            // attribute, or overwrite the existing one.
            XmlNode serverConfig = GetServerConfigNode();
            if (serverConfig == null)
                AddServerConfigurationNode();
            else if (serverConfig.Attributes[PortAttributeName] == null)
                AppendAttribute(serverConfig, PortAttributeName, XmlConvert.ToString(this.serverPort));
            else
                serverConfig.Attributes[PortAttributeName].Value = XmlConvert.ToString(this.serverPort);
        }

        internal void ChangeLogUsers(bool logUsers)
        {
            // The field is set first because SetLogUsers and AddServerConfigurationNode read it;
            // as with the port, the file is saved without parsing it again.
            this.logUsers = logUsers;
            SetLogUsers();
            SaveDbConfig(this.dbConfig.OuterXml);
        }

        private void SetLogUsers()
        {
            XmlNode serverConfig = GetServerConfigNode();
            if (serverConfig == null)
                AddServerConfigurationNode();
            else if (serverConfig.Attributes[LogUsersAttributeName] == null)
                AppendAttribute(serverConfig, LogUsersAttributeName, XmlConvert.ToString(this.logUsers));
            else
                serverConfig.Attributes[LogUsersAttributeName].Value = XmlConvert.ToString(this.logUsers);
        }

        /// <summary>
        /// Adds the data server definition to the database
        /// returns true if success false if failed
        /// </summary>
        public bool AddDataServer(DbConfigurationData connection)
        {
            // If the new node's key duplicates an existing server, the reload drops this appended
            // node, because later duplicates are the ones removed.
            GetRootNode().AppendChild(BuildServerNode(connection));
            return SaveAndReloadDbConfig();
        }

        /// <summary>        
        /// call this method when you finish editing a connection
        /// in the page where user can administer the different dataservers,
        /// pass the edited configurationdata to update the xml on disk correctly.
        /// </summary>
        /// <returns></returns>
        [Obsolete("Use Save instead")]
        public bool EditDataServer(DbConfigurationData configData)
        {
            // Deletes and then adds, so the edited server moves to the end of DBServers. If the
            // add fails, the server has already been removed from the file.
            if (!DeleteDataServer(configData.Name))
                return false;

            if (!AddDataServer(configData))
                return false;

            return true;
        }

        public bool ExistsDataServer(string serverName)
        {
            // The XPath compares Name exactly, case included, while DataServers keys ignore case.
            return GetServerNode(serverName) != null;
        }

        /// <summary>        
        /// delete the connection that was edited by the user or deleted.
        /// </summary>
        /// <returns>returns true when success</returns>
        [Obsolete("Use Save instead")]
        public bool DeleteDataServer(string serverName)
        {
            XmlNode rootNode = dbConfig.DocumentElement.SelectSingleNode("DBServers");

            // Returns false without touching the file when no server has exactly this name.
            if (!ExistsDataServer(serverName))
                return false;

            try
            {
                XmlNode nodeToDelete = GetServerNode(serverName);
                rootNode.RemoveChild(nodeToDelete);
                // The reload result becomes the return value, so a removal followed by a failed
                // parse still returns false.
                return SaveAndReloadDbConfig();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces every DBServer with nodes built from connections, in their given order, then
        /// parses only the servers again; the server options are not reread.
        /// </summary>
        public void Save(IEnumerable<DbConfigurationData> connections)
        {
            XmlNode dbServersNode = GetRootNode();
            // RemoveAll also strips any attributes of the DBServers element.
            dbServersNode.RemoveAll();
            foreach (var cnn in connections)
                dbServersNode.AppendChild(BuildServerNode(cnn));

            SaveDbConfig(this.dbConfig.OuterXml);
            // This parse drops any duplicates within connections again, which rewrites the file a
            // second time.
            LoadDataServers();
        }

        #region Write methods for the XML document

        /// <summary>
        /// Build a well formed node from a given DBConfigurationData object
        /// the root node will be "DBServer" and inside it will be all the connection
        /// properties for a specific database
        /// </summary>
        private XmlNode BuildServerNode(DbConfigurationData configData)
        {
            if (dbConfig == null)
                return null;

            //we have to build the connection properties for this specific dbconfigdata object
            //create the main node first
            XmlNode dbServerNode = dbConfig.CreateNode(XmlNodeType.Element, "DBServer", "");
            XmlAttribute nameAttribute = dbConfig.CreateAttribute("Name");
            nameAttribute.Value = configData.Name;
            dbServerNode.Attributes.Append(nameAttribute);

            nameAttribute = dbConfig.CreateAttribute("Type");
            // The type is stored upper-cased, e.g. Oracle is written as ORACLE.
            nameAttribute.Value = Enum.GetName(typeof(DBType), configData.Type).ToUpper();
            dbServerNode.Attributes.Append(nameAttribute);

            // Empty optional values are left out entirely, not written as empty attributes or
            // properties.
            if (!string.IsNullOrEmpty(configData.Description))
            {
                nameAttribute = dbConfig.CreateAttribute("Description");
                nameAttribute.Value = configData.Description;
                dbServerNode.Attributes.Append(nameAttribute);
            }

            XmlNode connectionProperties = dbConfig.CreateNode(XmlNodeType.Element, "ConnectionProperties", "");
           
            if (!String.IsNullOrEmpty(configData.UserId))
                connectionProperties.AppendChild(GetPropertyNode(dbConfig, "User Id", configData.UserId));

            if (!String.IsNullOrEmpty(configData.Password))
                connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Password", configData.Password));

            // Data Source is the only property written in every case.
            connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Data Source", configData.DataSource));

            if (!String.IsNullOrEmpty(configData.InitialCatalog))
                connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Initial Catalog", configData.InitialCatalog));
            
            // Integrated Security appears only when it is true, written as lower-case "true".
            if (configData.IntegratedSecurity)
                connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Integrated Security", configData.IntegratedSecurity.ToString().ToLower()));

            // Tablespace properties are written only for Oracle, so for MSSQL they are dropped
            // even when set.
            if (configData.Type == DBType.Oracle)
            {
                if (!String.IsNullOrEmpty(configData.DataTablespace))
                    connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Data Tablespace", configData.DataTablespace));

                if (!String.IsNullOrEmpty(configData.IndexTablespace))
                    connectionProperties.AppendChild(GetPropertyNode(dbConfig, "Index Tablespace", configData.IndexTablespace));
            }

            dbServerNode.AppendChild(connectionProperties);
            return dbServerNode;
        }

        /// <summary>        
        /// builds a node to record a connection parameter.
        /// </summary>
        private XmlNode GetPropertyNode(XmlDocument owner, string name, string value)
        {
            // Builds a ConnectionProperty element with Name and Value attributes, the form
            // LoadDataServers reads from ConnectionProperties/ConnectionProperty.
            XmlNode node = owner.CreateNode(XmlNodeType.Element, "ConnectionProperty", "");
            XmlAttribute attribute = owner.CreateAttribute("Name");
            attribute.Value = name;
            node.Attributes.Append(attribute);

            attribute = owner.CreateAttribute("Value");
            attribute.Value = value;
            node.Attributes.Append(attribute);

            return node;
        }

        private XmlNode GetServerNode(string serverName)
        {
            // The name is turned into an XPath literal so that quotes in it cannot break the
            // expression.
            return GetRootNode().SelectSingleNode(String.Format("DBServer[@Name={0}]", ToXPathLiteral(serverName)));
        }

        private static string ToXPathLiteral(string value)
        {
            // Examples: abc gives 'abc', it's gives "it's", and a'b"c, which has both quote kinds,
            // gives concat('a',"'",'b"c'). A null value becomes ''.
            value = value ?? String.Empty;
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
        #endregion Write methods for the XML document

        #region Read-Write File Buffer Handling

        internal string ReadDbConfig()
        {
            try
            {
                // A default file is created only when neither the current file nor the previous
                // one exists.
                if (!File.Exists(DbConfigPath) && !File.Exists(PreviousDbConfigPath))
                    return CreateNewDbConfig();

                //if the file exists or not, if it is the encrypted file or not, fix as needed
                UpgradeDbConfigFile(); 

                // GetEncryptedData checks the header byte, and a mismatch throws
                // NotSupportedException, which is rethrown below.
                return ConfigurationSecurity.DecryptData(GetEncryptedData(DbConfigPath), keyPassword);
            }
            catch (NotSupportedException)
            {
                throw; // DBConfig file version not supported.
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
            }

            // Any other failure ends here with an empty string, which the caller's LoadXml
            // rejects.
            return string.Empty;
        }

        internal void SaveDbConfig(string xml)
        {
            try
            {
                // The file holds one header byte followed by the encrypted text and a line break.
                // FileMode.Create truncates an existing file, and errors are only traced, so
                // callers are not told that a save failed.
                string encrypted = ConfigurationSecurity.EncryptData(xml, keyPassword);
                using (FileStream stream = new FileStream(DbConfigPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    stream.WriteByte(currentHeader);
                    // StreamWriter writes UTF-8 without a byte-order mark, so the text starts
                    // right after the header byte.
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.WriteLine(encrypted);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
            }
        }

        private bool SaveAndReloadDbConfig()
        {
            // The current port is written into the document first, creating ServerConfiguration if
            // it is missing, so every add or delete also stores it.
            SetPort();
            SaveDbConfig(this.dbConfig.OuterXml);
            this.IsDBConfigLoaded = LoadDbConfigData();            
            return this.IsDBConfigLoaded;
        }

        private static string GetEncryptedData(string path)
        {
            // The first byte of header DBConfig file.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Reading the header byte advances the stream, so the reader gets only the
                // encrypted text.
                if (stream.ReadByte() == currentHeader)
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        return sr.ReadToEnd();
                    }
                }
                else
                    throw new NotSupportedException("DBConfig file version not supported.");
            }
        }

        /// <summary>
        /// Handles the loading, the upgrade and the save of the file
        /// </summary>
        private void UpgradeDbConfigFile()
        {
            //-Reads new DBConfig general file
            //-If fails tries to read the current DBConfig file (was recently renamed to DBConfig.binx)
            //-If file had added header, that means it is a previous version of the encrypted config file
            //  and it has to be upgraded

            int header = 0;

            XmlDocument xmlDoc;
            // The old DBConfig.bin is used only when the new file is absent; if both exist, the
            // new file wins and the old one stays.
            bool previousNameFound = File.Exists(PreviousDbConfigPath) && !File.Exists(DbConfigPath);
            // The old file has no header byte, so header stays 0 and every upgrade step runs; for
            // DBConfig.binx the first byte is the version.
            xmlDoc = previousNameFound ? ReadDbConfig(PreviousDbConfigPath, ref header, false) : ReadDbConfig(DbConfigPath, ref header);

            // A file already at the current version needs no rewrite.
            if (header == currentHeader)
                return;  //already up to date

            // Steps run upward from the file's version, e.g. header 0 runs step 0 and then step 1,
            // while header 1 runs step 1 only.
            while (header < currentHeader)
            {
                UpgradeData(xmlDoc, header++);
            }

            // The result is always saved to DBConfig.binx with the current header.
            SaveDbConfig(xmlDoc.OuterXml); //saves the new style encrypted DBConfig

            // The old file is deleted only after the new file exists and reads back with the
            // current header.
            if (previousNameFound && File.Exists(DbConfigPath))
            {
                int savedHeader = 0;
                ReadDbConfig(DbConfigPath, ref savedHeader); //throws if the new file cannot be read back
                if (savedHeader == currentHeader)
                    File.Delete(PreviousDbConfigPath); //removes previous file
            }
        }
        
        /// <summary>
        /// When readHeader is false, the whole file is decrypted as text and header keeps the value
        /// passed in. FileShare.None makes the open fail while another handle has the file open.
        /// </summary>
        private XmlDocument ReadDbConfig(string path, ref int header, bool readHeader = true)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                if (readHeader)
                    header = stream.ReadByte();

                string encryptedData;
                using (StreamReader sr = new StreamReader(stream))
                {
                    encryptedData = ConfigurationSecurity.DecryptData(sr.ReadToEnd(), keyPassword);
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(encryptedData);

                return xmlDoc;
            }
        }

        /// <summary>
        /// Upgrades the xml document
        /// </summary>
        /// <param name="xmlDoc">xml document to be upgraded</param>
        /// <param name="header">current header of the file</param>
        private void UpgradeData(XmlDocument xmlDoc, int header)
        {
            // Each case moves the document one version up; a version without a case passes through
            // unchanged.
            switch (header)
            {
                case 0://DBConfig was not encrypted, only does data migration
                    break;
                case 1:
                    // Version 1 documents lack LogUsers, so this step adds it.
                    AddLogUsersData(xmlDoc);
                    break;
            }
        }

        private static void AddLogUsersData(XmlDocument xmlDoc)
        {
            var serverConfigNode = xmlDoc.SelectSingleNode("/Data/ServerConfiguration");
            // Without ServerConfiguration nothing is added, and loading then falls back to the
            // defaults.
            if (serverConfigNode == null)
                return;

            var logUserAttribute = xmlDoc.CreateAttribute(LogUsersAttributeName);
            // This writes "False" with a capital letter, which LoadServerOptions accepts because
            // it lower-cases the value before parsing.
            logUserAttribute.Value = Boolean.FalseString;
            serverConfigNode.Attributes.Append(logUserAttribute);
        }

        #endregion

        public string DbConfigPath
        {
            // Both config paths sit next to the executing assembly, not in the process working
            // directory.
            get { return Path.Combine(CurrentDirectory, dbConfigFileName); }
        }

        private string PreviousDbConfigPath
        {
            get { return Path.Combine(CurrentDirectory, "DBConfig.bin"); }
        }

        private static string CurrentDirectory
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        public Core.Collections.KeyedSet<string, DbConfigurationData> DataServers
        {
            get { return this.dataServers; }
        }

        public int ServerPort
        {
            get { return this.serverPort; }
        }

        public bool LogUsers
        {
            get { return this.logUsers; }
        }

        public bool ConnectionsAvailable 
        {
            // This is false both when servers were never parsed, leaving a null set, and when the
            // set is empty.
            get { return this.DataServers != null && this.DataServers.Count > 0; }
        }

        /// <summary>
        /// The constructor and SaveAndReloadDbConfig set this; Save and the Change methods leave it
        /// unchanged.
        /// </summary>
        public bool IsDBConfigLoaded
        {
            get;
            private set; //keeps information if the file could be read and loaded correctly
        }
    }

    /// <summary>
    /// These names are stored upper-cased in a DBServer's Type attribute, as ORACLE or MSSQL.
    /// </summary>
    internal enum DBType
    {
        Oracle = 1,
        MSSQL = 2
    }
}
