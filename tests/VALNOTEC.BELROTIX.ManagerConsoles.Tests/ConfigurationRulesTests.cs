/*
 * Checks how DatabaseManager rebuilds a connection string for each database type. Also checks how
 * the JSON and XML config managers report a setting they cannot find. Connection strings are
 * compared as key/value sets rather than as raw text.
 */
using System;
using System.Data.Common;
using System.IO;
using VALNOTEC.BELROTIX.Configuration.Json;
using VALNOTEC.BELROTIX.Configuration.Xml;
using VALNOTEC.BELROTIX.DatabaseConfiguration;
using Xunit;

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    public class ConfigurationRulesTests
    {
        /// <summary>
        /// EquivalentTo compares the parsed pairs, so key order does not matter. The actual string
        /// is shown as the failure message.
        /// </summary>
        private static void AssertConnectionString(string expected, string actual)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = expected };
            Assert.True(builder.EquivalentTo(new DbConnectionStringBuilder { ConnectionString = actual }), actual);
        }

        [Fact]
        public void MySql_connection_strings_use_its_own_login_keys_and_no_trusted_connection()
        {
            // The start uses User Id, Password and a trusted connection. Switching to MySql must
            // give Uid and Pwd and drop Trusted_Connection, even though TrustedConnection is set
            // to true.
            var manager = new DatabaseManager("Server=db;Database=est;User Id=old;Password=old;Trusted_Connection=True");

            manager.DbType = DatabaseType.MySql.ToString();
            manager.TrustedConnection = bool.TrueString;
            manager.UserId = "bob";
            manager.UserPassword = "pw";

            AssertConnectionString("Server=db;Database=est;Uid=bob;Pwd=pw", manager.GetConnectionString());
        }

        [Fact]
        public void SqlServer_trusted_connection_drops_the_login()
        {
            // With SQL Server and a trusted connection, the user and password set afterwards are
            // left out of the result.
            var manager = new DatabaseManager("Server=db;Database=est;Uid=old;Pwd=old");

            manager.DbType = DatabaseType.SqlServer.ToString();
            manager.TrustedConnection = bool.TrueString;
            manager.UserId = "bob";
            manager.UserPassword = "pw";

            AssertConnectionString("Server=db;Database=est;Trusted_Connection=True", manager.GetConnectionString());
        }

        [Fact]
        public void Config_managers_refuse_a_missing_setting()
        {
            // Each run writes its two files into a new temporary folder, which is deleted at the
            // end.
            var folder = Directory.CreateTempSubdirectory("settings").FullName;
            var json = Path.Combine(folder, "appsettings.json");
            var xml = Path.Combine(folder, "Web.config");
            File.WriteAllText(json, "{ \"Options\": { \"HostScheme\": \"http\" } }");
            File.WriteAllText(xml, "<configuration><s><setting name=\"A\"><value>1</value></setting></s></configuration>");

            // The JSON manager is asked for a key that is absent under Options. The XML manager is
            // asked to set a name no element has. Both throw ArgumentException naming the setting.
            var jsonError = Assert.Throws<ArgumentException>(() => new JsonConfigManager(json).GetSetting("Options.", "HostDomain"));
            var xmlError = Assert.Throws<ArgumentException>(() => new XmlConfigManager(xml).SetSetting("/configuration/s", "B", "2"));

            Assert.Equal("Setting 'HostDomain' not found.", jsonError.Message);
            Assert.Equal("Setting 'B' not found.", xmlError.Message);
            Directory.Delete(folder, true);
        }
    }
}
