using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.Configuration.Json;
using VALNOTEC.BELROTIX.Configuration.Xml;
using VALNOTEC.BELROTIX.DatabaseConfiguration;
using Xunit;

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    public class ConfigurationRulesTests
    {
        private static void AssertConnectionString(string expected, string actual)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = expected };
            Assert.True(builder.EquivalentTo(new DbConnectionStringBuilder { ConnectionString = actual }), actual);
        }

        [Fact]
        public void MySql_connection_strings_use_its_own_login_keys_and_no_trusted_connection()
        {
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
            var folder = Directory.CreateTempSubdirectory("settings").FullName;
            var json = Path.Combine(folder, "appsettings.json");
            var xml = Path.Combine(folder, "Web.config");
            File.WriteAllText(json, "{ \"Options\": { \"HostScheme\": \"http\" } }");
            File.WriteAllText(xml, "<configuration><s><setting name=\"A\"><value>1</value></setting></s></configuration>");

            var jsonError = Assert.Throws<ArgumentException>(() => new JsonConfigManager(json).GetSetting("Options.", "HostDomain"));
            var xmlError = Assert.Throws<ArgumentException>(() => new XmlConfigManager(xml).SetSetting("/configuration/s", "B", "2"));

            Assert.Equal("Setting 'HostDomain' not found.", jsonError.Message);
            Assert.Equal("Setting 'B' not found.", xmlError.Message);
            Directory.Delete(folder, true);
        }

        private sealed class UrlParameter : CommandParameter
        {
            public UrlParameter() : base("Url", "URL", "An address.", "-u|--url <url>") { }

            protected override string GetDefaultValueCore(ICommandContext context) => "http://default.test";

            protected override void AssignParameterCore(ICommandContext context, string value)
            {
                ValidationHelpers.EnsureValidUrl(value, Name);
                context.SetContextData(Name, value);
            }
        }

        [Fact]
        public void An_empty_answer_takes_the_default_and_a_bad_value_is_refused()
        {
            var context = new CommandContext("config");
            var parameter = new UrlParameter();

            parameter.AssignParameter(context, "");
            Assert.Equal("http://default.test", context.GetContextData<string>("Url"));
            Assert.ThrowsAny<Exception>(() => parameter.AssignParameter(context, "no url"));
        }

        private sealed class Factory : CommandFactoryCore
        {
            public Factory() : base(new ServiceProviderStub()) { }

            public override IEnumerable<Type> GetCommandTypesCore() => new Type[0];
        }

        private sealed class ServiceProviderStub : IServiceProvider
        {
            public object GetService(Type serviceType) => null;
        }

        [Fact]
        public void An_unknown_command_is_refused()
        {
            var invoker = new CommandInvoker(new Factory());

            Assert.ThrowsAny<InvalidOperationException>(() => invoker.Invoke(new CommandContext("deploy")));
        }
    }
}
