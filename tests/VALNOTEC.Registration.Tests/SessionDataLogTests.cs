using System.Data.SQLite;
using System.IO;
using System.Linq;
using VALNOTEC.ProPricer.Registration.Helpers;
using Xunit;

namespace VALNOTEC.Registration.Tests
{
    public class SessionDataLogTests
    {
        [Fact]
        public void LicenseLogKeepsOneRecordPerInstallationUntilDeleted()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                using (var connection = new SQLiteConnection("Data Source=" + path))
                {
                    var log = new SessionDataLog(connection);
                    connection.Open();
                    log.Log(new LogData { InstallationId = "A\"1" });
                    log.Log(new LogData { InstallationId = "A\"1" });
                    log.Log(new LogData { InstallationId = "B2" });
                    connection.Close();

                    var result = log.GetLicenseLogItems();

                    Assert.False(result.HasError, result.Error?.ToString());
                    Assert.Equal(new[] { "A\"1", "B2" }, result.LogItems.Select(item => item.InstallationId).OrderBy(id => id));

                    Assert.False(log.DeleteLicenseLog(new[] { "A\"1" }).HasError);
                    Assert.Equal(new[] { "B2" }, log.GetLicenseLogItems().LogItems.Select(item => item.InstallationId));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
