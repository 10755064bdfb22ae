/*
 * Wraps the current version's registration file and supplies the file locations the licensing code
 * uses. TransferRegistration copies the previous version's XML over the current key file, flags it
 * as needing an update and reloads it. MarkUpdated clears that flag, but only when a key file
 * already exists. The nested Paths class roots every file in a per-major-version folder under the
 * user's application data, which it builds and creates once and then caches.
 */
using System;
using System.IO;
using VALNOTEC.ProPricer.Registration.Edition;
using VALNOTEC.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    internal sealed class ProPricerRegistrationData : RegistrationData<ProPricerProductKey, ProPricerInformation>
    {
        private ProPricerRegistrationData(string keyPath)
            : base(keyPath)
        {
        }

        private ProPricerRegistrationData() : base(Paths.KeyPath)
        {

        }

        /// <summary>
        /// Change the current registration data with the data transfered from the previous registration
        /// </summary>
        public void TransferRegistration(ProPricerPreviousRegistrationData previousRegistration)
        {
            // The write must come before LoadData so that the reload sees the transferred content
            // instead of the old file.
            SaveData(previousRegistration.GetXmlContent(), Paths.KeyPath);

            // By Default the new Key is can be updated
            // It needs to be updated to the user License file identigication is available
            this.SetUpdateRequired(true);

            // Reloads from disk so this instance reflects the copied key and the update flag just
            // set.
            this.LoadData(Paths.KeyPath);
        }

        public static ProPricerRegistrationData GetRegistrationData()
        {
            return GetRegistrationData(Paths.KeyPath);
        }

        public static ProPricerRegistrationData GetRegistrationData(string keyPath)
        {
            return new ProPricerRegistrationData(keyPath);
        }

        /// <summary>
        /// Mark the RequestUpdated as false
        /// </summary>
        public static void MarkUpdated()
        {
            // If key does not exist, we do not want to create a key.
            if (File.Exists(Paths.KeyPath))
            {
                var data = new ProPricerRegistrationData(Paths.KeyPath);
                data.SetUpdateRequired(false);
            }
        }

        public class Paths
        {
            /// <summary>
            /// Filled on the first read of UserAppDataPath and reused for the rest of the process,
            /// so the folder is created at most once per run.
            /// </summary>
            private static string userAppDataPath;

            public static string GetLicenseFileName()
            {
                // Identical to the previous version's naming, so a transferred file keeps its name
                // and only its folder changes.
                return string.Format("PP_MEBL_{0}.ppak", EditionInformation.Code);
            }

            public static string GetRegistrationFileName()
            {
                return string.Format("PP_MEBL_{0}.pplk", EditionInformation.Code);
            }

            public static string ActivationRequestPath
            {
                get
                {
                    // Request and code file names start with the edition code, so different
                    // editions sharing this folder keep separate files.
                    return Path.Combine(UserAppDataPath, string.Format("{0}_ActivationRequestFile.pakr", EditionInformation.Code));
                }
            }

            public static string DeactivationRequestPath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, string.Format("{0}_DeactivationRequestFile.pakr", EditionInformation.Code));
                }
            }

            public static string RefreshActivationRequestPath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, string.Format("{0}_RefreshActivationRequestFile.pakr", EditionInformation.Code));
                }
            }

            public static string DeactivationCodePath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, string.Format("{0}_DeactivationCodeFile.txt", EditionInformation.Code));
                }
            }

            public static string LicensePath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, GetLicenseFileName());
                }
            }

            public static string KeyPath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, GetRegistrationFileName());
                }
            }

            public static string IdentifierAlgorithmPath
            {
                get
                {
                    return Path.Combine(UserAppDataPath, string.Format("PP_ALGID_{0}.config", EditionInformation.Code));
                }
            }

            public static string UserAppDataPath
            {
                get
                {
                    if (string.IsNullOrEmpty(userAppDataPath))
                    {
                        userAppDataPath = BuildUserAppDataPath();
                    }

                    return userAppDataPath;
                }
            }

            /// <summary>
            /// Builds ApplicationData\company\product\major. Assembly 5.3 gives a folder ending in
            /// "5", so all minor versions of one major share it, while the previous-version Paths
            /// looks in "5.2".
            /// </summary>
            private static string BuildUserAppDataPath()
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();

                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                // Add company
                var company = (System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyCompanyAttribute));
                appData = Path.Combine(appData, company.Company);

                // Add product name
                var product = (System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyProductAttribute));
                appData = Path.Combine(appData, product.Product.Replace("™", null));

                // Add product version
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                appData = Path.Combine(appData, string.Format("{0}", version.Major));

                // Creating the folder here lets later writes into it succeed. CreateDirectory also
                // creates any missing parent folders.
                if (!Directory.Exists(appData))
                {
                    Directory.CreateDirectory(appData);
                }

                return appData;
            }
        }
    }
}
