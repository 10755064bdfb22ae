using System.IO;
using com.softwarekey.Client.Utils.SystemComponent;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Registration.Configuration;
using Xunit;

namespace VALNOTEC.Registration.Tests
{
    /// <summary>
    /// Virtual machines and terminal server sessions: a standard licence binds to the user name there,
    /// a concurrent licence always to the computer name. The tests read the machine as the licence does.
    /// </summary>
    public class IdentifierAlgorithmTests
    {
        // The licence file is not read here: without a key the licence is built as for reading a file only.
        private static string LicensePath()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        private static bool OnVirtualMachineOrTerminalServer()
        {
            return !new VirtualMachineValidation(new SystemComponentInformation()).Validate()
                || System.Windows.Forms.SystemInformation.TerminalServerSession;
        }

        [Fact]
        public void StandardLicenseBindsToUserNameOnVirtualMachineOrTerminalServer()
        {
            Assert.False(File.Exists(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath));
            var license = new ProPricerLicense(LicenseConfiguration.GetInstance(), null, LicensePath());

            Assert.Equal(OnVirtualMachineOrTerminalServer() ? "UserNameIdentifier" : "ComputerNameIdentifier", license.CurrentIdentifier.Type);
        }

        [Fact]
        public void ConcurrentLicenseBindsToComputerNameEvenOnVirtualMachineOrTerminalServer()
        {
            var license = new ProPricerConcurrentLicense(LicenseConfiguration.GetInstance(), null, LicensePath());

            Assert.Equal("ComputerNameIdentifier", license.CurrentIdentifier.Type);
        }
    }
}
