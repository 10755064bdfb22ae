using System.IO;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Configuration.Client;
using Xunit;

namespace VALNOTEC.Core.Tests
{
    public class ClientConfigurationTests
    {
        [Fact]
        public void SavedConfigurationReadsBack()
        {
            var path = Path.GetTempFileName();
            try
            {
                new ClientConfiguration("pp9.example", 9100, "Estimating").SaveToFile(path);

                Assert.DoesNotContain("pp9.example", File.ReadAllText(path));
                var loaded = new ClientConfiguration();
                Assert.Equal(8093, loaded.ServerPort);
                loaded.LoadConfiguration(path);
                Assert.Equal("pp9.example", loaded.ServerName);
                Assert.Equal(9100, loaded.ServerPort);
                Assert.Equal("Estimating", loaded.ConnectionName);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GeneratorFallsBackToTheDefaultPort()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                Assert.True(new ClientConfigurationGenerator().CreateWithParams(folder, "Main\0", "port\0", "server1\0"));

                var loaded = new ClientConfiguration();
                loaded.LoadConfiguration(Path.Combine(folder, "Default.ppc"));
                Assert.Equal(8093, loaded.ServerPort);
                Assert.Equal("server1", loaded.ServerName);
                Assert.Equal("Main", loaded.ConnectionName);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UnreadableFileIsRefused()
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<configuration/>");
                Assert.Throws<ClientConfigurationException>(() => new ClientConfiguration().LoadConfiguration(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
