// Stands in for com.softwarekey.Client.Licensing.WritableLicense of the SoftwareKey licence client.
using System;
using System.Collections.Generic;
using System.IO;
using com.softwarekey.Client.Utils;

namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// A licence the client writes itself, sealed with the author key and bound to the current system identifiers.
    /// </summary>
    public class WritableLicense : License
    {
        public WritableLicense(AuthorEncryptionKey key, bool verifySignature, bool encrypted, int thisProductID, string thisProductVersion,
            List<SystemIdentifierAlgorithm> identifierAlgorithms)
            : base(key, verifySignature, encrypted, thisProductID, thisProductVersion, identifierAlgorithms)
        {
        }

        public new string InstallationID
        {
            get { return base.InstallationID; }
            set { base.InstallationID = value; }
        }

        public new int LicenseID
        {
            get { return base.LicenseID; }
            set { base.LicenseID = value; }
        }

        public new int LicenseCounter
        {
            get { return base.LicenseCounter; }
            set { base.LicenseCounter = value; }
        }

        public new DateTime SignatureDate
        {
            get { return base.SignatureDate; }
            set { base.SignatureDate = value; }
        }

        /// <summary>
        /// Gives the licence file content for the values set, authorizing the current system identifiers.
        /// </summary>
        public bool GetWritableLicenseFile(ref string licenseContent)
        {
            licenseContent = WriteSealed(CurrentIdentifiers);
            return true;
        }

        public bool WriteLicenseFile(string path, string licenseContent)
        {
            try
            {
                File.WriteAllText(path, licenseContent);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                LastError = new LicenseError(LicenseError.ERROR_COULD_NOT_SAVE_LICENSE, ex);
                return false;
            }

            return true;
        }
    }
}
