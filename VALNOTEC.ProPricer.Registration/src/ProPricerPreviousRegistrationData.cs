/*
 * Locates the registration file left by the preceding minor version of the product and wraps it.
 * DetectPreviousVersionLicenses resolves the key path through the nested Paths class and returns a
 * wrapper only when that file exists, otherwise null. Paths uses the same file names as the
 * current version's Paths but roots them in a folder named for the previous minor version, which
 * it builds once and caches.
 */
using System;
using System.IO;
using VALNOTEC.ProPricer.Registration.Edition;
using VALNOTEC.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    internal sealed class ProPricerPreviousRegistrationData : PreviousRegistrationData<ProPricerProductKey, ProPricerInformation>
    {
        private ProPricerPreviousRegistrationData(string keyPath)
            : base(keyPath)
        {
        }

        public static ProPricerPreviousRegistrationData GetRegistrationData(string keyPath)
        {
            return new ProPricerPreviousRegistrationData(keyPath);
        }

        /// <summary>
        /// Search for the license path in the application data of the previous version
        /// </summary>
        public static ProPricerPreviousRegistrationData DetectPreviousVersionLicenses()
        {
            // Only existence is tested; nothing is created when the file is absent.
            var previousVersionRegistration = Paths.KeyPath;
            if (File.Exists(previousVersionRegistration))
            {
                return new ProPricerPreviousRegistrationData(previousVersionRegistration);
            }

            return null;
        }

        public class Paths
        {
            /// <summary>
            /// Filled on the first read of UserAppDataPath and reused for the rest of the process.
            /// </summary>
            private static string userAppDataPath;

            public static string GetLicenseFileName()
            {
                // Same name pattern as the current version's file, so only the folder tells the
                // two apart.
                return string.Format("PP_MEBL_{0}.ppak", EditionInformation.Code);
            }

            public static string GetRegistrationFileName()
            {
                return string.Format("PP_MEBL_{0}.pplk", EditionInformation.Code);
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
            /// Builds ApplicationData\company\product\major.(minor-1). For assembly version 5.3 the
            /// last segment is "5.2"; for minor 0 it is "5.-1". Unlike the current version's
            /// builder, it does not create the folder.
            /// </summary>
            private static string BuildUserAppDataPath()
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();

                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                // Add company
                var company = (System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyCompanyAttribute));
                // If the assembly has no AssemblyCompanyAttribute, company is null and reading
                // Company throws.
                appData = Path.Combine(appData, company.Company);

                // Add product name
                var product = (System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(System.Reflection.AssemblyProductAttribute));
                // The trademark sign is dropped from the product name before it is used as a
                // folder name.
                appData = Path.Combine(appData, product.Product.Replace("™", null));

                // Add product version
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                appData = Path.Combine(appData, string.Format("{0}.{1}", version.Major, version.Minor - 1));

                return appData;
            }
        }
    }
}
