/*
 * Edits a database connection string through named properties over a DbConnectionStringBuilder
 * that the constructor fills by parsing the given text. Setting DbType chooses which keys hold the
 * user id and password and strips the other dialect's pair, so it has to be set before UserId or
 * UserPassword are read or written, since their key fields start out null. TrustedConnection gates
 * credentials: while it reads "True", assigning UserId or UserPassword removes them instead.
 * GetConnectionString returns the text rebuilt from the current keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VALNOTEC.BELROTIX.DatabaseConfiguration
{
    public class DatabaseManager
    {
        System.Data.Common.DbConnectionStringBuilder ConnectionStringBuilder = null;

        string userIdKey = null;
        string userPasswordKey = null;

        string dbType = null;

        /// <summary>
        /// Shared out slot for TryGetValue that every getter overwrites in turn.
        /// </summary>
        object val = null;

        public string DbType
        {
            set
            {
                AssignKeys(value);
                this.dbType = value;
            }
            private get
            {
                return this.dbType;
            }
        }

        public string Server
        {
            get
            {
                if (!this.ConnectionStringBuilder.TryGetValue("Server", out val))
                {
                    return string.Empty;
                }

                return (string)val;
            }
            set
            {
                this.ConnectionStringBuilder["Server"] = value;
            }
        }

        public string Name
        {
            get
            {
                if (!this.ConnectionStringBuilder.TryGetValue("Database", out val))
                {
                    return string.Empty;
                }

                return (string)val;
            }
            set
            {
                this.ConnectionStringBuilder["Database"] = value;
            }
        }

        public string TrustedConnection
        {
            get
            {
                if (!this.ConnectionStringBuilder.TryGetValue("Trusted_Connection", out val))
                {
                    return bool.FalseString;
                }

                return (string)val;
            }
            set
            {
                // Assigning null removes the key, so the entry is dropped for MySQL or for any
                // casing of "False"; after "false" is set, the getter falls back to returning
                // "False".
                this.ConnectionStringBuilder["Trusted_Connection"] =
                    IsMySqlDB(this.DbType) || string.Equals(value, bool.FalseString, System.StringComparison.CurrentCultureIgnoreCase) ? null : value;
            }
        }

        public string UserId
        {
            get
            {
                if (!this.ConnectionStringBuilder.TryGetValue(this.userIdKey, out val))
                {
                    return string.Empty;
                }

                return (string)val;
            }
            set
            {
                // This depends on TrustedConnection already being set: while trusted, any
                // assignment deletes the key, so set trust first and credentials after.
                this.ConnectionStringBuilder[this.userIdKey] = IsTrusted() ? null : value;
            }
        }

        public string UserPassword
        {
            get
            {
                if (!this.ConnectionStringBuilder.TryGetValue(this.userPasswordKey, out val))
                {
                    return string.Empty;
                }

                return (string)val;
            }
            set
            {
                this.ConnectionStringBuilder[this.userPasswordKey] = IsTrusted() ? null : value;
            }
        }

        public DatabaseManager(string connectionString)
        {
            ConnectionStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
            // Assigning the text parses it into key/value pairs, and a malformed string throws
            // here.
            ConnectionStringBuilder.ConnectionString = connectionString;
        }

        public string GetConnectionString()
        {
            return ConnectionStringBuilder.ConnectionString;
        }

        bool IsMySqlDB(string type)
        {
            // A null or unset type does not match, so it falls to the "User Id"/"Password" keys.
            return string.Equals(type, "MySQL", System.StringComparison.CurrentCultureIgnoreCase);
        }

        bool IsTrusted()
        {
            // Only text equal to "True" in any casing counts, so a stored "yes" is treated as
            // untrusted.
            return string.Equals(this.TrustedConnection, bool.TrueString, System.StringComparison.CurrentCultureIgnoreCase);
        }

        void AssignKeys(string type)
        {
            if (IsMySqlDB(type))
            {
                userIdKey = "Uid";
                userPasswordKey = "Pwd";

                //MySQL won't work if 'User Id' & 'Password' keys are in the connection string. It expects 'Uid' & 'Pwd'
                ConnectionStringBuilder.Remove("User Id");
                ConnectionStringBuilder.Remove("Password");
            }
            else
            {
                // Any type that is not MySQL, including null, lands here, and removing Uid/Pwd
                // leaves only one credential pair in the string.
                userIdKey = "User Id";
                userPasswordKey = "Password";

                ConnectionStringBuilder.Remove("Uid");
                ConnectionStringBuilder.Remove("Pwd");
            }
        }
    }

    /// <summary>
    /// DatabaseType.MySql.ToString() gives "MySql", which matches "MySQL" because IsMySqlDB ignores
    /// case.
    /// </summary>
    public enum DatabaseType
    {
        SqlServer,
        MySql
    }
}
