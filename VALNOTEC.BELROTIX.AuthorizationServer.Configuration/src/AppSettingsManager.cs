/*
 * Reads and writes the authorization server's appsettings.json through a JsonConfigManager,
 * exposing each setting as a string property addressed by a JSON path prefix plus a key. The
 * database connection parts are kept in a DatabaseManager built from the stored connection string,
 * so changing them only alters that object until the connection string is rebuilt and written
 * back. Update assigns every property from its arguments in a fixed order and ends with Save,
 * which hands off to the config manager's Save.
 */
using System;
using System.IO;
using VALNOTEC.BELROTIX.DatabaseConfiguration;
using VALNOTEC.BELROTIX.Configuration.Json;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public class AppSettingsManager
    {
        //***This class manages appsettings.json configuration file of IDS App***

        #region private properties
        private static readonly string JPathOptions = "Options.";
        private static readonly string JPathDatabase = "Data.DefaultConnection.";
        /// <summary>
        /// Only the first entry of the Clients array is ever read or written.
        /// </summary>
        private static readonly string JPathClients = "Clients[0].";
        private static readonly string JPathCors = "Host.Cors.";
        private static readonly string JPathCertificate = "Certificate.";
        private static readonly string ConfigFilename = "appsettings.json";
        #endregion

        #region public properties
        public string ConfigFilePath
        {
            get
            {
                // Resolved against the process working directory on every read, so starting the
                // process from another directory points at a different file.
                return Path.Combine(Directory.GetCurrentDirectory(), ConfigFilename);
            }
        }
        public string ConnectionString
        {
            get
            {
                return ConfigFile.GetSetting(JPathDatabase, "ConnectionString");
            }
            set
            {
                ConfigFile.SetSetting(JPathDatabase, "ConnectionString", value);
            }
        }
        public string RedirectUri
        {
            get
            {
                return ConfigFile.GetSetting(JPathOptions, "RedirectUrl");
            }
            set
            {
                ConfigFile.SetSetting(JPathOptions, "RedirectUrl", value);
                // For a value X this writes X/callback and X/silent as the whole redirect list,
                // while the logout URL and both CORS origins replace only the first array element.
                // Any further elements are left as they were.
                ConfigFile.SetSettings(JPathClients, "AllowedRedirectUrls", new string[] { $"{value}/callback", $"{value}/silent" });
                ConfigFile.SetSetting(JPathClients, "AllowedPostLogoutRedirectUrls[0]", $"{value}/logout");
                ConfigFile.SetSetting(JPathClients, "AllowedCorsOrigins[0]", value);
                ConfigFile.SetSetting(JPathCors, "AllowOrigin[0]", value);
            }
        }
        public string DbType
        {
            get
            {
                // Reading also copies the file's value into databaseManager, so a plain get keeps
                // the manager's type in step with the file.
                return databaseManager.DbType = ConfigFile.GetSetting(JPathDatabase, "DatabaseType");
            }
            set
            {
                databaseManager.DbType = value;
                ConfigFile.SetSetting(JPathDatabase, "DatabaseType", value);
            }
        }
        /// <summary>
        /// This and the following database properties touch only databaseManager. They reach the
        /// file only when ConnectionString is reassigned from GetConnectionString, as Update does.
        /// </summary>
        public string ServerName
        {
            get
            {
                return databaseManager.Server;
            }
            set
            {
                databaseManager.Server = value;
            }
        }
        public string DbName
        {
            get
            {
                return databaseManager.Name;
            }
            set
            {
                databaseManager.Name = value;
            }
        }
        public string TrustedConn
        {
            get
            {
                return databaseManager.TrustedConnection;
            }
            set
            {
                databaseManager.TrustedConnection = value;
            }
        }
        public string DbaUser
        {
            get
            {
                return databaseManager.UserId;
            }
            set
            {
                databaseManager.UserId = value;
            }
        }
        public string DbaPassword
        {
            get
            {
                return (databaseManager.UserPassword);
            }
            set
            {
                databaseManager.UserPassword = (value);
            }
        }
        public string AuthUrl
        {
            get
            {
                return string.IsNullOrEmpty(HostScheme) || string.IsNullOrEmpty(HostDomain) ? string.Empty : $"{HostScheme}://{HostDomain}";
            }
        }
        public string HostScheme
        {
            get
            {
                return ConfigFile.GetSetting(JPathOptions, "HostScheme");
            }
            set
            {
                ConfigFile.SetSetting(JPathOptions, "HostScheme", value);
            }
        }
        public string HostDomain
        {
            get
            {
                return ConfigFile.GetSetting(JPathOptions, "HostDomain");
            }
            set
            {
                ConfigFile.SetSetting(JPathOptions, "HostDomain", value);
            }
        }
        public string CFilePath
        {
            get
            {
                return ConfigFile.GetSetting(JPathCertificate, "FilePath");
            }
            set
            {
                ConfigFile.SetSetting(JPathCertificate, "FilePath", value);
            }
        }
        public string CFilePassword
        {
            get
            {
                return ConfigFile.GetSetting(JPathCertificate, "FilePassword");
            }
            set
            {
                ConfigFile.SetSetting(JPathCertificate, "FilePassword", value);
            }
        }
        public string CStoreName
        {
            get
            {
                return ConfigFile.GetSetting(JPathCertificate, "StoreName");
            }
            set
            {
                ConfigFile.SetSetting(JPathCertificate, "StoreName", value);
            }
        }
        public string CThumbPrint
        {
            get
            {
                return ConfigFile.GetSetting(JPathCertificate, "ThumbPrint");
            }
            set
            {
                ConfigFile.SetSetting(JPathCertificate, "ThumbPrint", value);
            }
        }
        public string AccessTokenLifetime
        {
            get
            {
                return ConfigFile.GetSetting(JPathClients, "AccessTokenLifetime");
            }
            set
            {
                // Stored as a number rather than a string. Int32.Parse throws on null, non-numeric
                // or out-of-range input, such as "3600s".
                ConfigFile.SetSetting(JPathClients, "AccessTokenLifetime", Int32.Parse(value));
            }
        }
        #endregion

        #region private/public variables
        private DatabaseManager databaseManager;
        private JsonConfigManager ConfigFile { get; set; }
        #endregion

        #region constructors
        public AppSettingsManager()
        {
            // ConfigFile must be assigned first, because the ConnectionString getter on the next
            // line reads from it.
            ConfigFile = new JsonConfigManager(ConfigFilePath);
            databaseManager = new DatabaseManager(ConnectionString);
        }
        #endregion

        #region public members
        public void Save()
        {
            ConfigFile.Save();
        }
        #endregion

        public void Update(string authUrl, string appUrl, string dbType, string serverName, string dbName,
            string trustedConn, string dbaUser, string dbaPassword, string cFilePath, string cFilePassword,
            string cStoreName, string cThumbPrint, string accessTokenLife)
        {
            HostScheme = string.IsNullOrEmpty(authUrl) ? string.Empty : new Uri(authUrl).Scheme;
            HostDomain = string.IsNullOrEmpty(authUrl) ? string.Empty : new Uri(authUrl).Authority;
            RedirectUri = appUrl;
            // The type goes to databaseManager here, ahead of the other parts, so that the
            // connection string built below reflects it.
            DbType = dbType;
            ServerName = serverName;
            DbName = dbName;
            TrustedConn = trustedConn;
            DbaUser = dbaUser;
            DbaPassword = dbaPassword;
            // Must follow the database assignments above; moving it earlier would save a
            // connection string built from the old values.
            ConnectionString = databaseManager.GetConnectionString();
            CFilePath = cFilePath;
            CFilePassword = cFilePassword;
            CStoreName = cStoreName;
            CThumbPrint = cThumbPrint;
            AccessTokenLifetime = accessTokenLife;
            // All the assignments above are followed by this single save.
            Save();
        }
    }
}
