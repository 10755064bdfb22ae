// Stands in for the PP9 data server's configuration (not in the repository): address, port, the data servers of its
// data center, the logon options and the regular users, read from the program's App.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.ServiceModel;

namespace PP9DataServer
{
    public sealed class DataServerSettings
    {
        private const string DataServerPrefix = "DataServer:";
        private const string UserPrefix = "User:";

        public string ServerName { get; private set; }

        public int ServerPort { get; private set; }

        public DataServerInfo[] DataServers { get; private set; }

        public IEnumerable<string> DataServerNames
        {
            get { return DataServers.Select(item => item.Name); }
        }

        public LoginOptions LogonOptions { get; private set; }

        /// <summary>
        /// Regular users by name (case-insensitive): password and user id.
        /// </summary>
        public IDictionary<string, DataServerUser> Users { get; private set; }

        public static DataServerSettings Load()
        {
            var values = ConfigurationManager.AppSettings;
            return new DataServerSettings
            {
                ServerName = values["ServerName"],
                ServerPort = int.Parse(values["ServerPort"]),
                DataServers = values.AllKeys
                    .Where(key => key.StartsWith(DataServerPrefix, StringComparison.Ordinal))
                    .Select(key => new DataServerInfo { Name = key.Substring(DataServerPrefix.Length), Description = values[key] })
                    .ToArray(),
                LogonOptions = (LoginOptions)Enum.Parse(typeof(LoginOptions), values["LogonOptions"]),
                Users = values.AllKeys
                    .Where(key => key.StartsWith(UserPrefix, StringComparison.Ordinal))
                    .ToDictionary(key => key.Substring(UserPrefix.Length), key => new DataServerUser(values[key]), StringComparer.OrdinalIgnoreCase),
            };
        }

        public DataServerInfo FindDataServer(string name)
        {
            return DataServers.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public sealed class DataServerUser
    {
        public DataServerUser(string password)
        {
            Password = password;
            Id = Guid.NewGuid();
        }

        public string Password { get; private set; }

        public Guid Id { get; private set; }
    }
}
