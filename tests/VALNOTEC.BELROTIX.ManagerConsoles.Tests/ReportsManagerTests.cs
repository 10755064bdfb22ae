extern alias Reports;

using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using ReportsController = Reports::VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp.ConsoleApplicationController;

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    public class ReportsManagerTests
    {
        private const string SettingsFile = "VALNOTEC.BELROTIX.Estimator.Reports.Server/appsettings.json";

        private static int Start(string[] args) => new ReportsController().Run(args);

        [Fact]
        public void Config_with_options_rewrites_the_server_settings()
        {
            using var run = new ConsoleRun(SettingsFile);

            var code = run.Run(Start, "", "config", "-a", "https://app.example.test", "-api", "https://api.example.test");

            Assert.Equal(0, code);
            var settings = JObject.Parse(File.ReadAllText(run.FilePath));
            Assert.Equal("https://app.example.test", (string)settings.SelectToken("Host.Cors.AllowOrigin[0]"));
            Assert.Equal("https://api.example.test", (string)settings.SelectToken("DataSource.WebApiUrl"));
        }

        [Fact]
        public void Config_prompts_for_a_missing_value()
        {
            using var run = new ConsoleRun(SettingsFile);

            var code = run.Run(Start, "https://typed.example.test\n", "config", "-api", "https://api.example.test");

            Assert.Equal(0, code);
            var settings = JObject.Parse(File.ReadAllText(run.FilePath));
            Assert.Equal("https://typed.example.test", (string)settings.SelectToken("Host.Cors.AllowOrigin[0]"));
        }

        [Fact]
        public void Config_refuses_a_malformed_url()
        {
            using var run = new ConsoleRun(SettingsFile);
            var before = File.ReadAllText(run.FilePath);

            var code = run.Run(Start, "", "config", "-a", "https://app.example.test", "-api", "api");

            Assert.Equal(1, code);
            Assert.Equal(before, File.ReadAllText(run.FilePath));
        }

        [Fact]
        public void Help_and_version_exit_with_zero()
        {
            using var run = new ConsoleRun(SettingsFile);

            Assert.Equal(0, run.Run(Start, "", "-h"));
            Assert.Equal(0, run.Run(Start, "", "-v"));
        }
    }
}
