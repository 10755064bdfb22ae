using System;
using System.IO;
using Microsoft.Win32;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils.SystemComponent;

namespace VALNOTEC.ProPricer.Registration
{
    /// <summary>
    /// Singleton Class to generate and maintain a Debug Information (License Debug)
    /// </summary>
    public sealed class LicenseDebug
    {
        /// <summary>
        /// Created on first use of the class, so every file, system and license probe runs then;
        /// call Reload to refresh.
        /// </summary>
        public static readonly LicenseDebug Info = new LicenseDebug();

        /// <summary>
        /// Default Private Constructor - Initializes the Service and Loads File, System and License Info
        /// </summary>
        private LicenseDebug()
        {
            Reload();
        }

        /// <summary>
        /// Last Exception Message
        /// </summary>
        public String LastError { get; private set; }

        /// <summary>
        /// Re-Load File, System InfoSystem Info and License Info
        /// </summary>
        public void Reload()
        {
            // The three objects are built in order because license info reads both system and file
            // info; if one throws, the later properties keep their previous values (null on first
            // load) and only LastError records why.
            try
            {
                FileInfo = new PPFileInfo();
                SystemInfo = new PPSystemInfo();
                LicenseInfo = new PPLicenseInfo(SystemInfo, FileInfo);
            }
            catch (Exception e)
            {
                // LastError is never cleared, so after a successful Reload it can still hold an
                // earlier message.
                LastError = e.Message;
            }
        }

        /// <summary>
        /// Returns File Information for License Debug
        /// </summary>
        public PPFileInfo FileInfo { get; private set; }

        /// <summary>
        /// Returns License Information for License Debug
        /// </summary>
        public PPLicenseInfo LicenseInfo { get; private set; }

        /// <summary>
        /// Returns System Information for License Debug
        /// </summary>
        public PPSystemInfo SystemInfo { get; private set; }
    }

    /// <summary>
    /// Provides File Information for License Debug - Checks the available registration/license information in the Product's App Data Folder
    /// </summary>
    public sealed class PPFileInfo
    {
        /// <summary>
        /// Existence is sampled once at construction; files added or removed later are seen only
        /// after LicenseDebug.Reload.
        /// </summary>
        internal PPFileInfo()
        {
            RegistrationFileExists = File.Exists(ProPricerRegistrationData.Paths.KeyPath);
            ActivationFileExists = File.Exists(ProPricerRegistrationData.Paths.LicensePath);
            IdentifierFileExists = File.Exists(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath);
            DeactivationCodeFileExists = File.Exists(ProPricerRegistrationData.Paths.DeactivationCodePath);
            PrevRegistrationFileExists = File.Exists(ProPricerPreviousRegistrationData.Paths.KeyPath);
            PrevActivationFileExists = File.Exists(ProPricerPreviousRegistrationData.Paths.LicensePath);
            PrevIdentifierFileExists = File.Exists(ProPricerPreviousRegistrationData.Paths.IdentifierAlgorithmPath);
        }

        /// <summary>
        /// Returns true if a Registration File is available - False otherwise
        /// </summary>
        public Boolean RegistrationFileExists { get; private set; }

        /// <summary>
        /// Returns true if an Acivation File is available - False otherwise
        /// </summary>
        public Boolean ActivationFileExists { get; private set; }

        /// <summary>
        /// Returns true if an Identifier Algorithm File is available - False otherwise
        /// </summary>
        public Boolean IdentifierFileExists { get; private set; }

        /// <summary>
        /// Returns true if a Deactivation Code is available - False otherwise
        /// </summary>
        public Boolean DeactivationCodeFileExists { get; private set; }

        /// <summary>
        /// Returns true if a Previous Version Registration File is available - False otherwise
        /// </summary>
        public Boolean PrevRegistrationFileExists { get; private set; }

        /// <summary>
        /// Returns true if a Previous Version Acivation File is available - False otherwise
        /// </summary>
        public Boolean PrevActivationFileExists { get; private set; }

        /// <summary>
        /// Returns true if a Previous Version Identifier Algorithm File is available - False otherwise
        /// </summary>
        public Boolean PrevIdentifierFileExists { get; private set; }

        internal String GetAlgoName()
        {
            // Only the current-version identifier file is read; the previous-version one is only
            // checked for existence.
            return IdentifierFileExists ? ReadAlgorithmName() : "N/A";
        }

        private static String ReadAlgorithmName()
        {
            String idName;
            using (FileStream fs = new FileStream(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath, FileMode.Open, FileAccess.Read))
            {
                // The first byte is a format marker: only 1 is understood, and the rest of the
                // file is the encrypted algorithm name. Any other first byte, including an empty
                // file (-1), gives "Unsupported Format".
                if (fs.ReadByte() == 1)
                {
                    // Disposing the reader also closes fs; the outer using then disposes it again,
                    // which FileStream allows.
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        idName = sr.ReadToEnd();
                    }
                    return VALNOTEC.ProPricer.Data.Security.DataSecurity.Decrypt(idName);
                }
                return "Unsupported Format";
            }
        }
    }

    /// <summary>
    /// Provides Product License/Registration Information for License Debug - Checks the registration/activation information in the Product's App Data Folder
    /// </summary>
    public sealed class PPLicenseInfo
    {
        private readonly ProPricerProductKey key;
        private readonly ProPricerRegistrationData registrationData;
        private readonly ProPricerPreviousRegistrationData prevRegistrationData;
        private readonly ProPricerActivation activation;

        internal PPLicenseInfo(PPSystemInfo sysInfo, PPFileInfo fileInfo)
        {
            registrationData = ProPricerRegistrationData.GetRegistrationData();
            // Key may be null when nothing is registered; the branch below guards every use of it.
            key = registrationData.CurrentKey;
            IsRegistered = registrationData.IsRegistered;
            KeyStatus = registrationData.CheckStatus().ToString();

            if (key != null && !String.IsNullOrEmpty(key.ToString()))
            {
                if (key.Information.ExpirationType == VALNOTEC.Registration.Key.KeyExpirationType.Date)
                {
                    ExpirationDate = registrationData.ExpirationDate.ToShortDateString();
                }
                else if (key.Information.ExpirationType == VALNOTEC.Registration.Key.KeyExpirationType.Days)
                {
                    // Day-limited keys have no stored date, so the expiry shown is counted from
                    // now: 30 days read on 1 March shows 31 March, and the value moves each time
                    // this runs.
                    ExpirationDate = DateTime.Now.AddDays(key.Information.ExpirationCount).ToShortDateString();
                }
                else
                {
                    ExpirationDate = "N/A";
                }

                KeyEdition = key.Information.GetEditionName();
                LicenseType = GetLicenseType();
                KeyType = key.Information.Type.ToString();

                // Compares the edition compiled into this build with the edition encoded in the
                // key.
                IsCorrectEdition = VALNOTEC.ProPricer.Registration.Edition.EditionInformation.Code == key.Information.GetEditionCode();
            }
            else
            {
                ExpirationDate = KeyEdition = LicenseType = KeyType = "N/A";
            }
            EditionDectected = VALNOTEC.ProPricer.Registration.Edition.EditionInformation.Description;

            IDAlgoDetected = SelectIdentifierAlgorithm(sysInfo);
            IDAlgoName = fileInfo.GetAlgoName();

            // Activation is only inspected when the license file exists; otherwise IsActivated,
            // RequiresUpdate and IDAlgoLicense keep their defaults (false, false, null).
            if (fileInfo.ActivationFileExists)
            {
                // key may be null here if a license file exists without a registration key.
                activation = new ProPricerActivation(ProPricerRegistrationData.Paths.LicensePath, key);
                IsActivated = activation.IsActivated;
                RequiresUpdate = activation.NeedsActivationUpdate;
                LastActivationDate = activation.currentLicense.SignatureDate.ToShortDateString() + " " + activation.currentLicense.SignatureDate.ToShortTimeString();
                // Only the first identifier of the license's algorithm is reported.
                IDAlgoLicense = activation.currentLicense.CurrentAlgorithmIdentifier.GetIdentifiers()[0].Type;
            }
            else
            {
                LastActivationDate = "N/A";
            }

            if (fileInfo.PrevRegistrationFileExists)
            {
                // Any failure reading previous-version data is swallowed, leaving
                // HasPreviousVersion false and PreviousKey null.
                try
                {
                    prevRegistrationData = ProPricerPreviousRegistrationData.DetectPreviousVersionLicenses();
                    HasPreviousVersion = prevRegistrationData.IsRegistered;
                    if (HasPreviousVersion)
                        PreviousKey = prevRegistrationData.CurrentKey.ToString();
                }
                catch
                { }
            }
        }

        private static String SelectIdentifierAlgorithm(PPSystemInfo sysInfo)
        {
            // Virtual machines and remote desktop sessions use the case-insensitive user name
            // identifier, since the computer name there may not identify the user's seat; other
            // machines use the computer name.
            return (sysInfo.IsVirtual || sysInfo.IsRemoteDesktop) ?
                new UserNameIgnoreCaseIdentifierAlgorithm().GetIdentifiers()[0].Type :
                new ComputerNameIdentifierAlgorithm().GetIdentifiers()[0].Type;
        }

        private String GetLicenseType()
        {
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.ConcurrentNew)
                return "Concurrent";
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.ConcurrentPrev)
                return "Concurrent (Prev)";
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.SingleNew)
                return "Single";
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.SinglePrev)
                return "Single (Prev)";
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.ConcurrentBuildSpecific)
                return "Concurrent (Build Specific)";
            if (key.Information.LicenseType == VALNOTEC.Registration.Key.KeyLicenseType.SingleBuildSpecific)
                return "Single (Build Specific)";
            // Any license type outside the six known values is shown as "Invalid".
            return "Invalid";
        }

        /// <summary>
        /// Returns Edition Detected based on Compilation Symbol
        /// </summary>
        public String EditionDectected { get; private set; }

        /// <summary>
        /// Returns true if key is correct product Edition - False otherwise
        /// </summary>
        public Boolean IsCorrectEdition { get; private set; }

        /// <summary>
        /// Returns true if key is registered - False otherwise
        /// </summary>
        public Boolean IsRegistered { get; private set; }

        /// <summary>
        /// Returns the Key Status
        /// </summary>
        public String KeyStatus { get; private set; }

        /// <summary>
        /// Returns the Key Edition
        /// </summary>
        public String KeyEdition { get; private set; }

        /// <summary>
        /// Returns the License Type
        /// </summary>
        public String LicenseType { get; private set; }

        /// <summary>
        /// Returns the Key Type
        /// </summary>
        public String KeyType { get; private set; }

        /// <summary>
        /// Returns the Key Expiration Date
        /// </summary>
        public String ExpirationDate { get; private set; }

        /// <summary>
        /// Returns true if the product is activated - False otherwise
        /// </summary>
        public Boolean IsActivated { get; private set; }

        /// <summary>
        /// Returns true if a new activation is required - False otherwise
        /// </summary>
        public Boolean RequiresUpdate { get; private set; }

        /// <summary>
        /// Returns the Last Activation Date
        /// </summary>
        public String LastActivationDate { get; private set; }

        /// <summary>
        /// Returns the Identifier Algorithm Detected
        /// </summary>
        public String IDAlgoDetected { get; private set; }

        /// <summary>
        /// Returns the Identifier Algorithm based on the File information
        /// </summary>
        public String IDAlgoName { get; private set; }

        /// <summary>
        /// Returns the Identifier Algorithm based on the License
        /// </summary>
        public String IDAlgoLicense { get; private set; }

        /// <summary>
        /// Returns the Previous Key (if available)
        /// </summary>
        public String PreviousKey { get; private set; }

        /// <summary>
        /// Returns true if a previous version keys are available - False otherwise
        /// </summary>
        public Boolean HasPreviousVersion { get; private set; }
    }

    /// <summary>
    /// Provides basic System Information for License Debug
    /// </summary>
    public sealed class PPSystemInfo
    {
        internal PPSystemInfo()
        {
            var os_version = Environment.OSVersion;

            // Four-part version, for example Windows 8.1 gives "6.3.9600.0".
            OSVersion = String.Format("{0}.{1}.{2}.{3}", os_version.Version.Major, os_version.Version.Minor, os_version.Version.Build, os_version.Version.Revision);
            OSPlatform = os_version.Platform.ToString();
            OSName = GetOsName(os_version);
            OSRegistryName = OSFriendlyName();
            OSServicePack = os_version.ServicePack;
            // Reports the process bitness, so a 32-bit process on 64-bit Windows gives false.
            Isx64 = Environment.Is64BitProcess;
            ComputerName = Environment.MachineName;
            Username = Environment.UserName;
            String model = String.Empty;
            // CheckVM sets model through the ref parameter before the result is assigned.
            IsVirtual = CheckVM(ref model);
            VMType = model;
            IsRemoteDesktop = System.Windows.Forms.SystemInformation.TerminalServerSession;
        }

        private String GetOsName(OperatingSystem os_info)
        {
            if (os_info.Platform == PlatformID.Unix)
                return "Unix OS";

            if (os_info.Platform == PlatformID.MacOSX)
                return "MacOS X";

            // Matches on major.minor only, so versions sharing a pair share a name. Without an
            // application manifest declaring newer Windows support, Windows 8.1 and later report
            // as 6.2.
            switch (os_info.Version.Major.ToString() + "." + os_info.Version.Minor.ToString())
            {
                case "10.0":
                    return "10/Server 2016";
                case "6.3":
                    return "8.1/Server 2012 R2";
                case "6.2":
                    return "8/Server 2012";
                case "6.1":
                    return "7/Server 2008 R2";
                case "6.0":
                    return "Server 2008/Vista";
                case "5.2":
                    return "Server 2003 R2/Server 2003/XP 64-Bit Edition";
                case "5.1":
                    return "XP";
                case "5.0":
                    return "2000";
                default:
                    return "Unknown";
            }
        }

        private static String OSFriendlyName()
        {
            try
            {
                String productName = HKLM_GetString("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName");
                String csdVersion = HKLM_GetString("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CSDVersion");
                // Prefixes a space only when a service pack string is present, giving for example
                // "Windows 7 Professional Service Pack 1".
                if (csdVersion != String.Empty)
                    csdVersion = " " + csdVersion;

                // A missing key or value gives "N/A"; an exception gives an empty string.
                if (productName != String.Empty)
                    return productName + csdVersion;
                else
                    return "N/A";
            }
            catch
            {
                return String.Empty;
            }
        }

        private static String HKLM_GetString(String path, String key)
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                // A missing value returns null, not empty, so the empty-string checks in
                // OSFriendlyName pass it through. A null CSDVersion simply appends nothing; a null
                // ProductName returns just the service pack text or an empty string. A non-string
                // value makes the cast throw, which is caught as empty.
                return rk == null ? String.Empty : (String)rk.GetValue(key);
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// The VM type string is only meaningful after Validate has run.
        /// </summary>
        private static Boolean CheckVM(ref String model)
        {
            VirtualMachineValidation vmv = new VirtualMachineValidation(new SystemComponentInformation());
            vmv.Validate();

            model = vmv.Type.ToString();
            return vmv.IsVirtual;
        }

        /// <summary>
        /// Returns the Operating System Name (from OS Registry)
        /// </summary>
        public String OSName { get; private set; }

        /// <summary>
        /// Returns the Operating System Registry name
        /// </summary>
        public String OSRegistryName { get; private set; }

        /// <summary>
        /// Returns the Operating System Platform
        /// </summary>
        public String OSPlatform { get; private set; }

        /// <summary>
        /// Returns the Operating System Version
        /// </summary>
        public String OSVersion { get; private set; }

        /// <summary>
        /// Returns the Operating System Service Pack
        /// </summary>
        public String OSServicePack { get; private set; }

        /// <summary>
        /// Returns true if the OS is x64 - False otherwise
        /// </summary>
        public Boolean Isx64 { get; private set; }

        /// <summary>
        /// Returns the Computer Name
        /// </summary>
        public String ComputerName { get; private set; }

        /// <summary>
        /// Returns the Login name
        /// </summary>
        public String Username { get; private set; }

        /// <summary>
        /// Returns true if the system is Virtual - False otherwise
        /// </summary>
        public Boolean IsVirtual { get; private set; }

        /// <summary>
        /// Returns the Virtual Machine Type
        /// </summary>
        public String VMType { get; private set; }

        /// <summary>
        /// Returns true if Remote Desktop - False otherwise
        /// </summary>
        public Boolean IsRemoteDesktop { get; private set; }
    }
}
