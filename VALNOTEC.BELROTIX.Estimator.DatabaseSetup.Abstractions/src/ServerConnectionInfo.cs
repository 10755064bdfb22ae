/*
 * Holds the server name and login credentials for a connection. The server name is always
 * required. User and password are checked only when RequiresUserLogin returns true, and subclasses
 * can override it to allow empty credentials.
 */
namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public class ServerConnectionInfo
    {
        private string serverName, databaseUser, databaseUserPassword;

        public string ServeName
        {
            get { return serverName; }

            set
            {
                value.EnsureHasValue("Server name");
                serverName = value;
            }
        }
        public string DatabaseUser
        {
            get
            {
                return databaseUser;
            }
            set
            {
                if (RequiresUserLogin())
                {
                    value.EnsureHasValue("Database user");
                }
                databaseUser = value;
            }
        }
        public string DatabaseUserPassword
        {
            get
            {
                return databaseUserPassword;
            }
            set
            {
                if (RequiresUserLogin())
                {
                    value.EnsureHasValue("Database user password");
                }
                databaseUserPassword = value;
            }
        }

        /// <summary>
        /// Consulted only inside the setters at assignment time, so a later change in its answer
        /// does not recheck values already stored.
        /// </summary>
        public virtual bool RequiresUserLogin()
        {
            return true;
        }
}
}
