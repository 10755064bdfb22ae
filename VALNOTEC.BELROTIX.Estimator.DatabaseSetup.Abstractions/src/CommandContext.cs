/*
 * Holds the settings for one command run: the target database type and its server connection info,
 * script file and database names, two flags, and a typed key-value bag for data passed between
 * steps. Setting DbType asks the connection factory for a fresh ServerConnectionInfo. For that
 * reason the type must be chosen before the server info is filled in.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{    
    public sealed class CommandContext
    {
        private DatabaseType dbType;
        private ServerConnectionInfo serverInfo;
        private IServerConnectionInfoFactory serverConnectionFactory;
        private string scriptFileName;
        private string databaseName;
        /// <summary>
        /// Values are stored as object, and GetContextData checks their type on the way out.
        /// </summary>
        private Dictionary<string, object> contextData;

        public CommandContext(string commandName, IServerConnectionInfoFactory serverConnectionFactory)
        {
            if (!commandName.HasValue())
            {
                throw new ArgumentNullException(nameof(commandName));
            }
            CommandName = commandName;
            contextData = new Dictionary<string, object>();
            // Must be assigned before DbType is set below, because the DbType setter calls this
            // factory.
            this.serverConnectionFactory = serverConnectionFactory ?? throw new ArgumentNullException(nameof(serverConnectionFactory));

            DbType = DatabaseType.SqlServer;
            // Assigned to the field directly, so it skips the file-name check in the
            // ScriptFileName setter.
            scriptFileName = commandName;
            databaseName = Constants.DefaultDatabaseName;
        }

        public void SetContextData<TData>(string key, TData data)
        {
            // An existing key is overwritten.
            contextData[key] = data;
        }
        public TData GetContextData<TData>(string key)
        {
            // An unknown key throws InvalidOperationException. A stored value of another type, or
            // a stored null, fails the is test and throws InvalidCastException.
            if (!contextData.ContainsKey(key))
            {
                throw new InvalidOperationException();
            }
            object value = contextData[key];
            if (!(value is TData))
            {
                throw new InvalidCastException();
            }
            return (TData)value;
        }

        public string CommandName { get; private set; }

        public ServerConnectionInfo GetServerInfo()
        {
            return serverInfo;
        }
        public T GetServerInfo<T>() where T : ServerConnectionInfo
        {
            // A null info, or one whose type differs from T, throws
            // InvalidServerConnectionInfoException.
            T infoObject = serverInfo as T;
            if (infoObject == null)
            {
                throw new InvalidServerConnectionInfoException();
            }
            return infoObject;
        }


        public bool DropDBIfExists { get; set; }
        public bool ScriptToFile { get; set; }
        public string ScriptFileName
        {
            get
            {
                return scriptFileName;
            }
            set
            {
                value.EnsureValidFileName("Script file name");
                scriptFileName = value;
            }
        }
        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                value.EnsureHasValue("Database name");
                databaseName = value;
            }
        }


        public DatabaseType DbType
        {
            get
            {
                return dbType;
            }
            set
            {
                dbType = value;
                OnDbTypeChanged();
            }
        }

        private void OnDbTypeChanged()
        {
            // Replaces the stored info with whatever the factory returns, so values set on the
            // previous info are no longer reachable through this context. A null result throws.
            serverInfo = serverConnectionFactory.Create(DbType);
            if (serverInfo == null)
            {
                throw new ServerConnectionInfoForDatabaseTypeNotFoundException(DbType);
            }
        }
    }
}
