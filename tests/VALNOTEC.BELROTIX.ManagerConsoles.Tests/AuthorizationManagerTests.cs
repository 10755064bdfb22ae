extern alias Auth;

using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using AuthController = Auth::VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.ConsoleApplicationController;

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    public class AuthorizationManagerTests
    {
        private const string SettingsFile = "VALNOTEC.BELROTIX.AuthorizationServer/appsettings.json";

        private static int Start(string[] args) => new AuthController().Run(args);

        [Fact]
        public void Config_with_options_rewrites_the_server_settings()
        {
            using var run = new ConsoleRun(SettingsFile);

            var code = run.Run(Start, "\n\n\n",
                "config", "-au", "https://auth.example.test", "-a", "https://app.example.test",
                "-t", "MySql", "-s", "127.0.0.1", "-d", "estimator2", "-u", "bob", "-p", "secret",
                "-cp", "pfxsecret", "-l", "30");

            Assert.Equal(0, code);
            var settings = JObject.Parse(File.ReadAllText(run.FilePath));
            Assert.Equal("https", (string)settings.SelectToken("Options.HostScheme"));
            Assert.Equal("auth.example.test", (string)settings.SelectToken("Options.HostDomain"));
            Assert.Equal("https://app.example.test/silent", (string)settings.SelectToken("Clients[0].AllowedRedirectUrls[1]"));
            Assert.Equal("https://app.example.test", (string)settings.SelectToken("Host.Cors.AllowOrigin[0]"));
            Assert.Equal("MySql", (string)settings.SelectToken("Data.DefaultConnection.DatabaseType"));
            Assert.Equal("server=127.0.0.1;database=estimator2;uid=bob;pwd=secret",
                (string)settings.SelectToken("Data.DefaultConnection.ConnectionString"));
            Assert.Equal(JTokenType.Integer, settings.SelectToken("Clients[0].AccessTokenLifetime").Type);
            Assert.Equal(30, (int)settings.SelectToken("Clients[0].AccessTokenLifetime"));
        }

        [Fact]
        public void Config_prompts_for_a_missing_value_and_keeps_current_values_on_empty_answers()
        {
            using var run = new ConsoleRun(SettingsFile);
            File.WriteAllText(run.FilePath, File.ReadAllText(run.FilePath).Replace("\"FilePath\": \"\"", "\"FilePath\": \"signing.pfx\""));

            var code = run.Run(Start, "promptdb\n\n\n\n",
                "config", "-au", "http://127.0.0.1:5000", "-a", "http://127.0.0.1:4200", "-t", "MySql",
                "-s", "127.0.0.1", "-u", "estimator", "-p", "estimator", "-cp", "x", "-l", "60");

            Assert.Equal(0, code);
            var settings = JObject.Parse(File.ReadAllText(run.FilePath));
            Assert.Equal("server=127.0.0.1;database=promptdb;uid=estimator;pwd=estimator",
                (string)settings.SelectToken("Data.DefaultConnection.ConnectionString"));
            Assert.Equal("signing.pfx", (string)settings.SelectToken("Certificate.FilePath"));
        }

        [Theory]
        [InlineData("-t", "Oracle")]
        [InlineData("-l", "0")]
        [InlineData("-a", "not-a-url")]
        public void Config_refuses_an_invalid_value_and_leaves_the_file_alone(string option, string value)
        {
            using var run = new ConsoleRun(SettingsFile);
            var before = File.ReadAllText(run.FilePath);
            var args = new System.Collections.Generic.List<string>
            {
                "config", "-au", "http://127.0.0.1:5000", "-a", "http://127.0.0.1:4200", "-t", "MySql",
                "-s", "127.0.0.1", "-d", "estimator", "-u", "estimator", "-p", "estimator", "-cp", "x", "-l", "60"
            };
            args[args.IndexOf(option) + 1] = value;

            var code = run.Run(Start, "\n\n\n", args.ToArray());

            Assert.Equal(1, code);
            Assert.Equal(before, File.ReadAllText(run.FilePath));
        }

        [Fact]
        public void Help_and_version_exit_with_zero()
        {
            using var run = new ConsoleRun(SettingsFile);

            Assert.Equal(0, run.Run(Start, "", "--help"));
            Assert.Equal(0, run.Run(Start, "", "--version"));
            Assert.Equal(0, run.Run(Start, "", "config", "--help"));
        }
    }
}
