using System;
using System.IO;
using VALNOTEC.ProPricer.Registration.Edition;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration
{
    public sealed class ProPricerLicenseTransfer
    {
        private ProPricerPreviousRegistrationData previousRegistration;

        public ProPricerLicenseTransfer()
        {
            this.previousRegistration = ProPricerPreviousRegistrationData.DetectPreviousVersionLicenses();
        }

        public bool HasPreviousVersion
        {
            get
            {
                return ((this.previousRegistration != null) && this.previousRegistration.IsRegistered);
            }
        }

        public string PreviousKey
        {
            get
            {
                return this.previousRegistration.CurrentKey.ToString();
            }
        }

        public string Key
        {
            get;
            private set;
        }

        public void TransferLicense()
        {
            if (!this.HasPreviousVersion)
            {
                throw new InvalidOperationException(RegistrationStrings.KeyUpgrade_NoPreviousVersion);
            }
            var currentRegistration = ProPricerRegistrationData.GetRegistrationData();

            // Change the content / xml of the key
            currentRegistration.TransferRegistration(this.previousRegistration);

            // Remove the file from the previous version
            var keyPath = ProPricerPreviousRegistrationData.Paths.KeyPath;
            using (FileStream fsKey = new FileStream(keyPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
            {
                File.Delete(keyPath);
            }

            // Change the File name and path only of the Certificate.
            // The content is the same but we need to change the path and file name
            var licenseFile = ProPricerPreviousRegistrationData.Paths.LicensePath;
            if (File.Exists(licenseFile))
            {
                using (FileStream file = new FileStream(licenseFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete))
                {
                    File.Move(licenseFile, ProPricerRegistrationData.Paths.LicensePath);
                }
            }

            // Copy the algorithm identifier certificate file
            // Change the content cause the file was created with an old key
            var idFile = ProPricerPreviousRegistrationData.Paths.IdentifierAlgorithmPath;
            ProPricerLicense.TransferAlgorithmIdentifier(idFile);

            try
            {
                using (FileStream fsKey = new FileStream(idFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
                {
                    File.Delete(idFile);
                }
            }
            catch
            {
            }

            // Check the transfer result
            if (currentRegistration.CurrentKey == null)
            {
                throw new InvalidOperationException(RegistrationStrings.KeyTransfer_Failed);
            }

            this.Key = currentRegistration.CurrentKey.ToString();
        }
    }
}
