extern alias PP9;

using System.Xml;
using Xunit;
using PP9Controller = PP9::VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp.ConsoleApplicationController;

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    public class PP9WebApiManagerTests
    {
        private const string ConfigFile = "VALNOTEC.BELROTIX.PP9WebAPI/Web.config";
        private const string WellFormedKey = "AAAAA-BBBBBB-CCCCCC-DDDDD-EEEEEE";

        private static int Start(string[] args) => new PP9Controller().Run(args);

        private static string Setting(string path, string name)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document.SelectSingleNode(
                "/configuration/applicationSettings/VALNOTEC.BELROTIX.PP9WebAPI.Properties.Settings/setting[@name='" + name + "']/value").InnerText;
        }

        [Fact]
        public void Config_with_options_rewrites_the_web_config()
        {
            using var run = new ConsoleRun(ConfigFile);

            var code = run.Run(Start, "", "config", "-s", "pp9.example.test", "-p", "9000", "-k", WellFormedKey);

            Assert.Equal(0, code);
            Assert.Equal("pp9.example.test", Setting(run.FilePath, "ServerName"));
            Assert.Equal("9000", Setting(run.FilePath, "ServerPort"));
            Assert.Equal(WellFormedKey, Setting(run.FilePath, "Key"));
        }

        [Fact]
        public void Config_prompts_for_a_missing_value()
        {
            using var run = new ConsoleRun(ConfigFile);

            var code = run.Run(Start, "typed-server\n", "config", "-p", "8093", "-k", WellFormedKey);

            Assert.Equal(0, code);
            Assert.Equal("typed-server", Setting(run.FilePath, "ServerName"));
        }

        [Theory]
        [InlineData("0", WellFormedKey)]
        [InlineData("8092", "AAAAA-BBBBBB")]
        public void Config_refuses_an_invalid_port_or_a_malformed_key(string port, string key)
        {
            using var run = new ConsoleRun(ConfigFile);

            var code = run.Run(Start, "", "config", "-s", "pp9.example.test", "-p", port, "-k", key);

            Assert.Equal(1, code);
            Assert.Equal("127.0.0.1", Setting(run.FilePath, "ServerName"));
        }

        [Fact]
        public void Help_and_version_exit_with_zero()
        {
            using var run = new ConsoleRun(ConfigFile);

            Assert.Equal(0, run.Run(Start, "", "--help"));
            Assert.Equal(0, run.Run(Start, "", "--version"));
        }
    }
}
